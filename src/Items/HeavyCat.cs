/*
 * Registers a Tier2 cat item of the standard kind and defines how it is shown on a character. Init
 * runs the setup steps. CreateItemDisplayRules prepares a follower prefab with a CatFollower,
 * which keeps the cat model as its followerPrefab, and an ItemDisplay built from the prefab's
 * renderers. It then returns one ParentedPrefab rule. CreateConfig and Hooks are empty.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class HeavyCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Heavy Cat";
        public override string ItemLangTokenName => "CAT2_ITEM";
        public override string ItemPickupDesc => "Allows you to pick up some heavy objects.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier2;
        public override ItemCatType ItemType => ItemCatType.standard;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat2.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon3.png";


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

            // If the asset cannot be loaded, the result is null and the AddComponent call below
            // throws.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower2.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            // ItemDisplay is added first so its rendererInfos can be set, and the CatFollower
            // keeps a reference to it.
            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // This cat has the largest damp time (0.5) and the lowest top speed (70) of the cats
            // here; both go to CatFollower as they are.
            model.distanceDampTime = 0.5f;
            model.distanceMaxSpeed = 70f;
            model.addZRotation = 90f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // Parented to Base at (-0.8, 0, 1), turned -90 degrees about X, at 15% scale.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(-0.8f, 0f, 1f),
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
