/*
 * Builds the renderer info array for an item display. It makes one entry per MeshRenderer on the
 * object or its children, in the order Unity returns them, with shadows on and overlays allowed.
 */
using UnityEngine;
using RoR2;
using BepInEx.Configuration;
using R2API;
using EntityStates;
using UnityEngine.Networking;

namespace Arms.Items
{
    public class ItemHelpers
    {
        public static CharacterModel.RendererInfo[] ItemDisplaySetup(GameObject obj)
        {
            // Only MeshRenderer components on active objects are found, and an object with none
            // yields an empty array.
            var renderers = obj.GetComponentsInChildren<MeshRenderer>();

            CharacterModel.RendererInfo[] result = new CharacterModel.RendererInfo[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                result[i] = new CharacterModel.RendererInfo
                {
                    defaultMaterial = renderers[i].material,
                    renderer = renderers[i],
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false,
                };
            }
                return result;
        }
    }
}
