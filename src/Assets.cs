/*
 * Loads the embedded asset bundle once, registers it as a resource provider, switches its
 * materials from Unity's Standard shader to the game's hgstandard shader, and loads the throw
 * skill icon. Awake calls it before CreateSkills, which reads iconSkill.
 */
using System.Linq;
using System.Reflection;

using UnityEngine;

using R2API;

namespace Arms
{
    public static class Assets
    {
        // the assetbundle to load assets from
        public static AssetBundle MainAssetBundle = null;

        // a simple stream-based asset provider class from R2API to make it easier to load content from AssetBundles
        public static AssetBundleResourcesProvider Provider;

        public static Sprite iconArms;
        public static Sprite iconSkill;

        public static void PopulateAssets()
        {
            // Guarded on null, so a repeated call reuses the already loaded bundle.
            if (MainAssetBundle == null)
            {
                // Embedded resource names combine the default namespace with the file name; the
                // stream is disposed once the bundle has been read.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Arms.armsbundle"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                    // The "@ArmsPluginResources" prefix lets Resources-style paths with that
                    // prefix load from this bundle.
                    Provider = new AssetBundleResourcesProvider("@ArmsPluginResources", MainAssetBundle);
                    ResourcesAPI.AddProvider(Provider);
                }
            }

            // Unity's bool conversion is false when the bundle failed to load, which skips the
            // material pass.
            if (MainAssetBundle)
            {
                Material[] mats = MainAssetBundle.LoadAllAssets<Material>();
                for (int i = 0; i < mats.Length; i++)
                {
                    if (mats[i].shader.name == "Standard")
                    {
                        // Materials authored with Unity's Standard shader are switched to the
                        // game's deferred standard shader.
                        mats[i].shader = Resources.Load<Shader>("shaders/deferred/hgstandard");
                    }
                    if (mats[i].name == "Cat4MakeMat")
                    {
                        // These two named materials also get their _Smoothness set to 0.8.
                        mats[i].SetFloat("_Smoothness", 0.8f);
                    }
                    if (mats[i].name == "cat5BakeMat")
                    {
                        mats[i].SetFloat("_Smoothness", 0.8f);
                    }
                }
            }

            iconSkill = MainAssetBundle.LoadAsset<Sprite>("throwIcon");
        }
    }
}
