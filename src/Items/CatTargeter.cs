/*
 * Registers a Tier3 modifier cat item and sets up how its cat is shown on a character. The display
 * is a follower prefab carrying a CatFollower, which holds the cat model, and an ItemDisplay built
 * from the prefab's renderers. CreateItemDisplayRules returns that prefab inside one parented
 * rule. Init runs the setup steps, of which CreateConfig and Hooks are empty here.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class CatTargeter : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Cat Navigation Computer";
        public override string ItemLangTokenName => "CAT4_ITEM";
        public override string ItemPickupDesc => "Thrown objects home in on enemies.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier3;
        public override ItemCatType ItemType => ItemCatType.modifier;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat4.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon4.png";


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

            // A missing asset makes Resources.Load return null, and the next line would then
            // throw.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower4.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // Follower settings differ per cat. Here they are 0.05 and 500, and addZRotation is
            // -90, the opposite sign of the 90 used by several other cats.
            model.distanceDampTime = 0.05f;
            model.distanceMaxSpeed = 500f;
            model.addZRotation = -90f;


            // The array becomes the dictionary's default rules, so the follower is placed at (0,
            // 1, -0.7) on Base for bodies with no rule of their own.
            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(0f, 1f, -0.7f),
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
