/*
 * Registers a Tier2 cat item of the modifier kind and defines how it is shown on a character.
 * CreateItemDisplayRules turns a follower prefab into that display. It adds a CatFollower carrying
 * the cat model and an ItemDisplay set up from the prefab's renderers, then returns one parented
 * rule. Config and hooks are empty, so no gameplay logic lives here.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;


namespace Arms.Items
{
    public class AmphibiousCat : ItemBase
    {
        public float throwPower;

        private GameObject ItemBodyModelPrefab;

        private GameObject ItemFollowerPrefab;



        public override string ItemName => "Amphibious Cat";
        public override string ItemLangTokenName => "CAT8_ITEM";
        public override string ItemPickupDesc => "Thrown objects spawn a squid turret on impact.";
        public override string ItemFullDescription => "Grants you the divine power of arms. Each additional cat increases your throwing power.";
        public override string ItemLore => "Cat.";

        public override ItemTier Tier => ItemTier.Tier2;
        public override ItemCatType ItemType => ItemCatType.modifier;

        public override string ItemModelPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat8.prefab";
        public override string ItemIconPath =>
            "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon8.png";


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

            // Resources.Load returns null when the asset is missing, and the AddComponent call
            // below would then throw.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower8.prefab");

            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            // Components are added to the loaded prefab asset, so each display spawned from it
            // inherits them; running this method twice would stack duplicates.
            var model = ItemBodyModelPrefab.AddComponent<CatFollower>();

            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);

            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            model.distanceDampTime = 0.4f;
            model.distanceMaxSpeed = 150f;
            model.addZRotation = 90f;


            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
                new ItemDisplayRule
                {
                    // One default rule parents the follower to the Base child, 0.5 units below it,
                    // rotated -90 degrees on X and drawn at 15% scale.
                    ruleType = ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = ItemBodyModelPrefab,
                    childName = "Base",
                    localPos = new Vector3(0f, -0.5f, 0f),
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
