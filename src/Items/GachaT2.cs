/*
 * Registers a Tier2 cat item of the gacha kind and its display on a character.
 * CreateItemDisplayRules loads a shared follower prefab and attaches a CatFollower holding the cat
 * model plus an ItemDisplay set up from the prefab's renderers. It then returns one parented rule.
 * Config and hooks are empty, so the item carries no gameplay code here.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class GachaT2 : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "GachaT2";
        public override string ItemLangTokenName => "CAT5_T2";
        public override string ItemPickupDesc => "How did you pick this up";
        public override string ItemFullDescription => "Roll again.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier2;
        public override ItemCatType ItemType => ItemCatType.gacha;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat5.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIconP.png";


        /// <summary>
        /// Calls run in a set order: config, language tokens, item creation, then hooks.
        /// </summary>
        public override void Init(ConfigFile config)
        {
            CreateConfig(config);
            CreateLang();
            CreateItem();
            Hooks();
        }

        
        public void CreateConfig(ConfigFile config)
        {

        }

        public override ItemDisplayRuleDict CreateItemDisplayRules()
        {

            // This follower sits in the ArmsAssets root rather than its Models folder, and GachaT3
            // loads the same path.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Follower.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            model.distanceDampTime = 0.25f;
            // addZRotation is not set, so it keeps whatever value CatFollower starts with.
            model.distanceMaxSpeed = 100f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // Places the follower at (1.5, -0.5, -1) from Base, at 15% size and -90
                    // degrees about X.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(1.5f, -0.5f, -1f),
                    localAngles = new Vector3(-90f, 0f, 0f),
                    localScale = new Vector3(0.15f, 0.15f, 0.15f),
                },

            });

            return rules;

        }

        public override void Hooks()
        {

        }


    }
}
