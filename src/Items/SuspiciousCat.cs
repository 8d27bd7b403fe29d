/*
 * Registers a Tier2 standard-kind cat item and sets up its on-body display. The follower prefab
 * loaded in CreateItemDisplayRules gets a CatFollower, which holds the cat model and targets the
 * prefab itself, and an ItemDisplay built from its renderers. The prefab is then returned in one
 * parented rule. Init runs the setup steps, with empty config and hook steps.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class SuspiciousCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Suspicious Cat";
        public override string ItemLangTokenName => "CAT1_ITEM";
        public override string ItemPickupDesc => "A well rounded cat that allows you to pick up some objects.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier2;
        public override ItemCatType ItemType => ItemCatType.standard;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat1.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon1.png";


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

            // A path that resolves to nothing gives null here, and the AddComponent call below
            // then throws.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower1.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            // The prefab root is its own target; Unity remaps this self-reference to the spawned
            // copy on instantiation.
            model.targetObject = ItemBodyModelPrefab;
            model.distanceDampTime = 0.25f;
            model.distanceMaxSpeed = 100f;
            // Only this cat uses 180 for addZRotation; the others here use 90 or -90, or leave it
            // unset.
            model.addZRotation = 180f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // Placed at (-0.3, 0.5, -1.2) from the Base child, at 0.15 scale and -90
                    // degrees about X.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(-0.3f, 0.5f, -1.2f),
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
