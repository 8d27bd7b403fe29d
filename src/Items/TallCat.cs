/*
 * Registers a Tier1 standard-kind cat item and defines its display on a character.
 * CreateItemDisplayRules takes a follower prefab and adds a CatFollower that carries the cat model
 * plus an ItemDisplay configured from the prefab's renderers. It then returns that prefab inside a
 * single parented rule. Init calls the setup steps in order; CreateConfig and Hooks are empty.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class TallCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Tall Cat";
        public override string ItemLangTokenName => "CAT3_ITEM";
        public override string ItemPickupDesc => "Gives the ability to pick up small objects, but can throw with high speed.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier1;
        public override ItemCatType ItemType => ItemCatType.standard;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat3.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon2.png";


        /// <summary>
        /// Setup runs in sequence: config, language tokens, item creation, then hooks.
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

            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower3.prefab");

            // The cat model itself becomes the CatFollower's followerPrefab, not the displayed
            // object.
            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            // The ItemDisplay is created before ItemDisplaySetup fills its renderers, and it is
            // shared with the CatFollower so both refer to the same prefab.
            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // Damp time 0.3 and top speed 80 are handed straight to CatFollower.
            model.distanceDampTime = 0.3f;
            model.distanceMaxSpeed = 80f;
            model.addZRotation = 90f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // Default rule offset (0.7, 0.3, 0) from Base, -90 degrees about X, at scale
                    // 0.15.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(0.7f, 0.3f, 0f),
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
