/*
 * Defines a tier-1 item of the gacha category whose getters return a fixed name, token, text,
 * model path and icon path, and Init runs config, language, item creation and hooks in order.
 * CreateItemDisplayRules loads the Follower asset, attaches a CatFollower and an ItemDisplay, and
 * returns one rule that parents it to the body's "Base" child. The setup matches AxeCat apart from
 * the asset paths and the follow and placement values.
 */
using UnityEngine;
using RoR2;
using BepInEx.Configuration;
using R2API;
using EntityStates;
using UnityEngine.Networking;
using Arms;
using Arms.Misc;
using Arms.Math;
using Arms.ThrowInfoHelper;


namespace Arms.Items
{
    public class GachaT1 : ItemBase
    {
        private GameObject ItemBodyModelPrefab;
        private GameObject ItemFollowerPrefab;

        public override string ItemName
        {
            get
            {
                return "GachaT1";
            }
        }

        public override string ItemLangTokenName
        {
            get
            {
                return "CAT5_T1";
            }
        }

        public override string ItemPickupDesc
        {
            get
            {
                return "How did you pick this up";
            }
        }

        public override string ItemFullDescription
        {
            get
            {
                return "Roll again.";
            }
        }

        public override string ItemLore
        {
            get
            {
                return "Cat.";
            }
        }

        public override ItemTier Tier
        {
            get
            {
                return ItemTier.Tier1;
            }
        }

        public override ItemCatType ItemType
        {
            get
            {
                return ItemCatType.gacha;
            }
        }

        public override string ItemModelPath
        {
            get
            {
                return "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat5.prefab";
            }
        }

        public override string ItemIconPath
        {
            get
            {
                return "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIconP.png";
            }
        }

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

        public float throwPower;

        public override ItemDisplayRuleDict CreateItemDisplayRules()
        {
            // The body-side prefab path has no Models folder, unlike the follower path taken from
            // ItemModelPath.
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Follower.prefab");
            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            // Components are added to the loaded prefab, so every instance spawned from it carries
            // them, and repeating this call would add another pair.
            CatFollower model = ItemBodyModelPrefab.AddComponent<CatFollower>();
            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);
            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // Damp time 0.25 and max speed 100, against AxeCat's 0.1 and 200, and no addZRotation
            // is set.
            model.distanceDampTime = 0.25f;
            model.distanceMaxSpeed = 100f;

            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
            new ItemDisplayRule
            {
                // Offset (1.5, -0.5, -1) from Base, turned -90 degrees about X, and scaled to 0.15
                // on every axis.
                ruleType = ItemDisplayRuleType.ParentedPrefab,
                followerPrefab = ItemBodyModelPrefab,
                childName = "Base",
                localPos = new Vector3(1.5F, -.5F, -1F),
                localAngles = new Vector3(-90F, 0F, 0F),
                localScale = new Vector3(.15f, 0.15f, 0.15f),
            }
            });
            return rules;
        }

        public override void Hooks()
        {
        }
    }
}
