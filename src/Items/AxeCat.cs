/*
 * Defines a tier-1 item of the modifier category. Its property getters return a fixed name,
 * language token, description, lore, model path and icon path, and Init runs config, language,
 * item creation and hook setup in that order. CreateItemDisplayRules loads a follower prefab,
 * attaches a CatFollower and an ItemDisplay to it, and returns one rule that parents it to the
 * body's "Base" child. CreateConfig and Hooks have empty bodies, so the item adds no gameplay
 * hooks of its own here.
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
    public class AxeCat : ItemBase
    {
        private GameObject ItemBodyModelPrefab;
        private GameObject ItemFollowerPrefab;

        public override string ItemName
        {
            get
            {
                return "Angry Cat";
            }
        }

        public override string ItemLangTokenName
        {
            get
            {
                return "CAT6_ITEM";
            }
        }

        public override string ItemPickupDesc
        {
            get
            {
                return "Thrown objects trigger all on kill effects on impact.";
            }
        }

        public override string ItemFullDescription
        {
            get
            {
                return "Grants you the divine power of arms. " +
                    "Each additional cat increases your throwing power.";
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
                return ItemCatType.modifier;
            }
        }

        public override string ItemModelPath
        {
            get
            {
                return "@ArmsPluginResources:Assets/ArmsAssets/Models/mdlCat6.prefab";
            }
        }

        public override string ItemIconPath
        {
            get
            {
                return "@ArmsPluginResources:Assets/ArmsAssets/Icons/catIcon6.png";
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

        /// <summary>
        /// Loads two prefabs. The Follower6 asset becomes the object parented to the body, and the
        /// item's own model from ItemModelPath becomes the CatFollower's followerPrefab. Components
        /// are added to the loaded prefab itself, so a second call would add a second CatFollower
        /// and ItemDisplay.
        /// </summary>
        public override ItemDisplayRuleDict CreateItemDisplayRules()
        {
            ItemBodyModelPrefab = Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower6.prefab");
            ItemFollowerPrefab = Resources.Load<GameObject>(ItemModelPath);

            CatFollower model = ItemBodyModelPrefab.AddComponent<CatFollower>();
            model.itemDisplay = ItemBodyModelPrefab.AddComponent<ItemDisplay>();
            model.itemDisplay.rendererInfos = ItemHelpers.ItemDisplaySetup(ItemBodyModelPrefab);
            model.followerPrefab = ItemFollowerPrefab;
            model.targetObject = ItemBodyModelPrefab;
            // These follow values differ from GachaT1, which uses 0.25 and 100 and sets no Z
            // rotation.
            model.distanceDampTime = 0.1f;
            model.distanceMaxSpeed = 200f;
            model.addZRotation = 90;

            ItemDisplayRuleDict rules = new ItemDisplayRuleDict(new ItemDisplayRule[]
            {
            new ItemDisplayRule
            {
                // Attached to the child named Base at offset (0.7, 1, -1.5), turned -90 degrees
                // about X, and scaled to 0.15 on every axis.
                ruleType = ItemDisplayRuleType.ParentedPrefab,
                followerPrefab = ItemBodyModelPrefab,
                childName = "Base",
                localPos = new Vector3(0.7F, 1F, -1.5F),
                localAngles = new Vector3(-90F, 0F, 0F),
                localScale = new Vector3(.15F, .15F,.15F),
            }
            });
            return rules;
        }

        public override void Hooks()
        {
        }
    }
}
