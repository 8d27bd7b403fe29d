/*
 * Registers a Tier3 gacha-kind cat item that shares its model, icon and follower asset with
 * GachaT2, differing in tier and language token. CreateItemDisplayRules builds the display by
 * adding a CatFollower holding the cat model and an ItemDisplay to the loaded follower prefab. It
 * then returns one parented rule. CreateConfig and Hooks are empty.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class GachaT3 : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "GachaT3";
        public override string ItemLangTokenName => "CAT5_T3";
        public override string ItemPickupDesc => "How did you pick this up";
        public override string ItemFullDescription => "Roll again.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier3;
        public override ItemCatType ItemType => ItemCatType.gacha;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat5.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIconP.png";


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

            // Resources.Load returns null if this path resolves to nothing, and AddComponent below
            // would then throw.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Follower.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            // Components go onto the prefab asset itself, so each spawned display carries them,
            // and repeated calls on the same asset stack duplicates.
            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            // The prefab's root is its own target; Unity remaps such references to the clone on
            // instantiation.
            model.targetObject = ItemBodyModelPrefab;
            model.distanceDampTime = 0.25f;
            model.distanceMaxSpeed = 100f;


            // One default rule, offset (1.5, -0.5, -1) from Base and scaled to 0.15.
            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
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
