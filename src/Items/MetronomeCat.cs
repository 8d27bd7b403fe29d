/*
 * Registers a Tier3 modifier cat item and builds the display that attaches its cat to a character.
 * CreateItemDisplayRules loads a follower prefab and adds a CatFollower that carries the cat model
 * plus an ItemDisplay filled from the prefab's renderers. It then returns that prefab in one
 * parented rule. Init runs the setup steps; CreateConfig and Hooks are empty.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class MetronomeCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Metronome Cat";
        public override string ItemLangTokenName => "CAT9_ITEM";
        public override string ItemPickupDesc => "All on impact effects occur periodically while the object is being thrown.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier3;
        public override ItemCatType ItemType => ItemCatType.modifier;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat9.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon9.png";


        /// <summary>
        /// Config, language tokens, item creation and hooks are set up in that order.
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

            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower9.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            // AddComponent changes the loaded prefab asset, so each instance spawned from it
            // includes these components; calling this again would add a second set.
            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // Follower settings for this cat are 0.2 damp time, 130 top speed and a 90 degree Z
            // rotation, all passed to CatFollower unchanged.
            model.distanceDampTime = 0.2f;
            model.distanceMaxSpeed = 130f;
            model.addZRotation = 90f;


            // Passed as default rules, so the follower sits at (-0.4, 0, -0.7) from Base on every
            // body without its own entry.
            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(-0.4f, 0f, -0.7f),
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
