/*
 * Registers a Tier2 modifier cat item and builds its on-body display. Init walks the setup steps
 * in order. When called, CreateItemDisplayRules loads a follower prefab, attaches a CatFollower
 * that holds the cat model plus an ItemDisplay, and wraps that prefab in a single ParentedPrefab
 * rule. The empty CreateConfig and Hooks leave the item without logic of its own.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class BirdCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Flying Cat";
        public override string ItemLangTokenName => "CAT7_ITEM";
        public override string ItemPickupDesc => "Thrown objects trigger fireworks on impact.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier2;
        public override ItemCatType ItemType => ItemCatType.modifier;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat7.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon7.png";


        /// <summary>
        /// Steps run in a fixed sequence: config, language tokens, item creation, then hooks.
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

            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower7.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            // The ItemDisplay must exist before its rendererInfos can be filled, and it is stored
            // on the CatFollower so both work on the same prefab.
            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // Damping 0.13 and top speed 300 are passed to CatFollower unchanged; how they are
            // used is decided by that component.
            model.distanceDampTime = 0.13f;
            model.distanceMaxSpeed = 300f;
            model.addZRotation = 90f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // Offset (0.4, 0, -0.7) from the Base child, -90 degrees on X, and 0.15 scale
                    // on each axis.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(0.4f, 0f, -0.7f),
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
