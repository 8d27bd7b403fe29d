/*
 * Loads the plugin's assets, registers a throw skill and a set of cat items, binds config options
 * and language tokens, and installs catalog hooks that prepare every body prefab for grabbing and
 * build per-tier item pick lists. Awake fixes the order: assets come before CreateSkills because
 * the skill icon is read from them, and InitConfig comes before Tokens because the token strings
 * are the bound config values. The BodyCatalog.Init hook adds the grab-related components to each
 * body prefab once the catalog exists. The PickupCatalog.Init hook walks Items twice, first to
 * size the tier arrays and then to fill them along with the lookup dictionaries, and finally hands
 * off to GachaSelect.Init. A static hooked flag keeps the hooks from being subscribed twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using MiniRpcLib;
using EntityStates;
using Arms.Items;

namespace Arms
{
    [BepInDependency(R2API.R2API.PluginGUID)]
    [BepInDependency("dev.wildbook.libminirpc")]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(nameof(LanguageAPI), nameof(NetworkingAPI), nameof(ResourcesAPI), nameof(ItemAPI), nameof(PrefabAPI), nameof(LoadoutAPI), nameof(CommandHelper))] // Add more to the R2API dependency


    [BepInPlugin(modGUI, modName, modVer)]

    public class ArmsMain : BaseUnityPlugin
    {
        /// <summary>
        /// Shared MiniRpc instance keyed by the plugin GUID, created once in Awake.
        /// </summary>
        public static MiniRpcInstance miniRpc;

        const string modVer = "0.0.1";
        public const string modName = "Arms";
        public const string modGUI = "com.meow." + modName;
        /// <summary>
        /// Filled by CreateItems in the order the items are listed there; that order also decides
        /// the order of options within each tier.
        /// </summary>
        public static List<ItemBase> Items = new List<ItemBase>();

        /// <summary>
        /// Filled by CreateOptions for modifier and gacha items; Dictionary.Add throws on a
        /// repeated key, so each item must resolve to a distinct ItemIndex and the fill must happen
        /// only once.
        /// </summary>
        public static Dictionary<ItemIndex, ItemTier> IndexTierDict = new Dictionary<ItemIndex, ItemTier>();
        /// <summary>
        /// Holds every item, whatever its type, keyed by ItemName; a repeated name makes Add throw.
        /// </summary>
        public static Dictionary<string, ItemIndex> NameIndexDict = new Dictionary<string, ItemIndex>();

        /// <summary>
        /// Awake calls Hooks and Unity then calls OnEnable, which calls Hooks again; this flag
        /// turns that second call into a no-op so each handler is subscribed once.
        /// </summary>
        private static bool hooked;

        public static SkillDef ThrowSkillDef;

        /// <summary>
        /// Static copy of the plugin's ConfigFile, so the static InitConfig and each item's Init
        /// can bind to the same file.
        /// </summary>
        internal static ConfigFile Config;

        /// <summary>
        /// These entries stay null until InitConfig runs.
        /// </summary>
        internal static ConfigEntry<bool> teamCanBeGrabbed { get; private set; }
        internal static ConfigEntry<bool> teamCanBeHarmed { get; private set; }
        internal static ConfigEntry<string> interactPickup { get; private set; }
        internal static ConfigEntry<string> interactHeavy { get; private set; }
        internal static ConfigEntry<string> interactDrop { get; private set; }
        public static GameObject mdlSusCat;
        public static GameObject gachaPrefab;


        /// <summary>
        /// One option per modifier item of that tier, sized exactly by the counting pass in
        /// CreateOptions.
        /// </summary>
        public static PickupPickerController.Option[] Tier1Options;
        public static PickupPickerController.Option[] Tier2Options;
        public static PickupPickerController.Option[] Tier3Options;
        
        /// <summary>
        /// Parallel to the matching Options array: index i in both refers to the same item.
        /// </summary>
        public static ItemIndex[] Tier1Removal;
        public static ItemIndex[] Tier2Removal;
        public static ItemIndex[] Tier3Removal;

        public void Awake()
        {
            // The handler discards its arguments and never invokes the original, so the game's own
            // connect handling does not run.
            On.RoR2.Networking.GameNetworkManager.OnClientConnect += (self, user, t) => { }; // Here to force the game manager to not do anything. Stops the game from complaining about player counts and what not

            miniRpc = MiniRpc.CreateInstance(modGUI); // Sets up the instance for minirpclib. String parameter is just the guid of the plugin

            Config = base.Config; //Setting Config to the ModLoaders config so it can be passed right back down.

            Assets.PopulateAssets(); //Not actualy required but good to make it a new method anyway to keep things tidy

            // Must follow PopulateAssets, because it reads Assets.iconSkill.
            this.CreateSkills();
            this.CreateItems();
            // Items get Config in CreateItems before these entries are bound; Tokens below reads
            // the values bound here.
            InitConfig(); // Creates Config Options       
            Tokens();
            Hooks(); // Setups any hooks we need.
        }

        private void OnEnable()
        {
            // At startup this runs right after Awake, where Hooks already ran, so the hooked guard
            // returns early.
            Hooks(); // Hooks again what OnDisable removed
        }

        private void OnDisable() //Called when unloading mod. Framework that allows mods to be enabled/disabled by users on the fly
        {
            UnHook(); // Call this unhook to remove any hooks you created and prevent them from doubling up
        }

        private void OnDestroy()//Called when quitting game. Using it to make sure the framework is set correctly in the rare event a mod is disabled on the fly
        {
            UnHook(); // Same as OnDisable, but just in case.
        }

        //All Configs
        private static void InitConfig()
        {
            // Bind("Section", "Key", "Default value", "Description")
            teamCanBeGrabbed = Config.Bind<bool>("Optional Settings", "Grab Teammates", true, "Whether teammates can be picked up");
            teamCanBeHarmed = Config.Bind<bool>("Optional Settings", "Harm Teammates", false, "Whether thrown teammates can be harmed");
            // Tokens reads these three text values once during Awake, so the registered strings
            // come from whatever was loaded at startup.
            interactPickup = Config.Bind<string>("Text", "Can pick up", "Pick up child", "The pick up interaction text");
            interactHeavy = Config.Bind<string>("Text", "Cant pick up", "Child too heavy", "The can't pick up interaction text");
            interactDrop = Config.Bind<string>("Text", "Drop", "Drop child", "The drop interaction text");
        }

        //Testing Tokens
        private static void Tokens()
        {
            // Each text is registered under both an interaction token and a context token;
            // GRAB_INTERACTION is also the display token given to every body prefab.
            LanguageAPI.Add("GRAB_INTERACTION", interactPickup.Value);
            LanguageAPI.Add("GRAB_CONTEXT", interactPickup.Value);
            LanguageAPI.Add("CANT_GRAB_INTERACTION", interactHeavy.Value);
            LanguageAPI.Add("CANT_GRAB_CONTEXT", interactHeavy.Value);
            LanguageAPI.Add("DROP_INTERACTION", interactDrop.Value);
            LanguageAPI.Add("DROP_CONTEXT", interactDrop.Value);
        }

        ///This region hooks etc
        #region Hook

        private static void Hooks()
        {
            if (hooked) return;

            On.RoR2.MapZone.TryZoneStart += ThrowabilityController.IsThrowFall; // fix for fall damage
            On.RoR2.BodyCatalog.Init += ImplementThrowabilityController; // add throwability controller
            // CreateOptions runs after the original init so PickupCatalog.FindPickupIndex can
            // resolve the items' pickups.
            On.RoR2.PickupCatalog.Init += CreateOptions; // build options after cat prefab has been made
            hooked = true;
        }

        private static void UnHook()
        {
            // Removing only when hooked avoids unsubscribing handlers that were never added, for
            // example when OnDisable and OnDestroy both run.
            if (!hooked) return;
            On.RoR2.MapZone.TryZoneStart -= ThrowabilityController.IsThrowFall;
            On.RoR2.BodyCatalog.Init -= ImplementThrowabilityController;
            On.RoR2.PickupCatalog.Init -= CreateOptions;
            hooked = false;
        }

        private static void ImplementThrowabilityController(On.RoR2.BodyCatalog.orig_Init orig)
        {
            // The original init must run first so allBodyPrefabs is populated before it is walked.
            orig.Invoke();

            foreach (GameObject body in BodyCatalog.allBodyPrefabs)
            {
                // Each component is fetched first and added only if absent, so prefabs that
                // already carry one are reused rather than given a duplicate.
                if (!body.GetComponent<ThrowabilityController>())
                {
                    body.AddComponent<ThrowabilityController>();
                }
                Highlight highlight = body.GetComponent<Highlight>();
                if (!highlight)
                {
                    highlight = body.AddComponent<Highlight>();
                }
                // The highlight starts off; it targets the first Renderer found on the body or its
                // children.
                highlight.highlightColor = Highlight.HighlightColor.interactive;
                highlight.isOn = false;
                highlight.strength = 1f;
                highlight.targetRenderer = body.GetComponentInChildren<Renderer>();
                GenericDisplayNameProvider genericDisplayNameProvider = body.GetComponent<GenericDisplayNameProvider>();
                if (!genericDisplayNameProvider)
                {
                    genericDisplayNameProvider = body.AddComponent<GenericDisplayNameProvider>();
                }
                genericDisplayNameProvider.displayToken = "GRAB_INTERACTION";
                EntityLocator locator = body.GetComponent<EntityLocator>();
                if (!locator)
                {
                    locator = body.AddComponent<EntityLocator>();
                }
                // The locator points back at the body prefab itself.
                locator.entity = body;
            }
        }
        #endregion

        public void CreateItems()
        {
            // Every item is listed before any Init runs, so Items is complete when the Init loop
            // starts.
            ValidateItem(new SuspiciousCat(), Items);
            ValidateItem(new HeavyCat(), Items);
            ValidateItem(new TallCat(), Items);
            ValidateItem(new CatTargeter(), Items);
            ValidateItem(new AxeCat(), Items);
            ValidateItem(new AmphibiousCat(), Items);
            ValidateItem(new BirdCat(), Items);
            ValidateItem(new MetronomeCat(), Items);
            ValidateItem(new GachaT1(), Items);
            ValidateItem(new GachaT2(), Items);
            ValidateItem(new GachaT3(), Items);
            foreach (ItemBase item in Items)
            {
                item.Init(Config);
            }
        }

        //Create PickupPickerOptions
        public static void CreateOptions(On.RoR2.PickupCatalog.orig_Init orig)
        {
            // The original init runs first so pickup indices exist for the lookups below.
            orig.Invoke();

            // First pass counts modifier items per tier to size the arrays exactly; with two Tier1
            // modifiers, one Tier2 and none in Tier3, the arrays get lengths 2, 1 and 0.
            int tier1Count = 0;
            int tier2Count = 0;
            int tier3Count = 0;
            foreach (ItemBase tempBase in Items)
            {
                if (tempBase.ItemType == ItemCatType.modifier)
                {
                    ItemTier temptier = tempBase.Tier;
                    // An item has a single tier, so at most one of these branches matches;
                    // modifiers of any other tier are counted nowhere and get no option.
                    if (temptier == ItemTier.Tier1)
                    {
                        ++tier1Count;
                    }
                    if (temptier == ItemTier.Tier2)
                    {
                        ++tier2Count;
                    }
                    if (temptier == ItemTier.Tier3)
                    {
                        ++tier3Count;
                    } 
                }
                
            }
            Tier1Options = new PickupPickerController.Option[tier1Count];
            Tier2Options = new PickupPickerController.Option[tier2Count];
            Tier3Options = new PickupPickerController.Option[tier3Count];

            Tier1Removal = new ItemIndex[tier1Count];
            Tier2Removal = new ItemIndex[tier2Count];
            Tier3Removal = new ItemIndex[tier3Count];

            // The second pass applies the same type and tier tests as the first, so each counter
            // ends equal to its array length and never writes past the end.
            int count1 = 0;
            int count2 = 0;
            int count3 = 0;
            foreach (ItemBase tempBase in Items)
            {
                ItemTier temptier = tempBase.Tier;
                ItemIndex itemIndex = ItemBase.GetItemIndex(tempBase);
                PickupIndex pickupindex = PickupCatalog.FindPickupIndex(itemIndex);
                // Every item is recorded by name here, not just modifiers.
                NameIndexDict.Add(tempBase.ItemName, itemIndex);
                if (tempBase.ItemType == ItemCatType.modifier)
                {
                    IndexTierDict.Add(itemIndex, temptier);
                    if (temptier == ItemTier.Tier1)
                    {
                        // Each option is marked available and points at the item's pickup.
                        Tier1Options[count1] = new PickupPickerController.Option()
                        {
                            available = true,
                            pickupIndex = PickupCatalog.FindPickupIndex(itemIndex)
                        };
                        Tier1Removal[count1] = itemIndex;
                        count1++;
                    }
                    if (temptier == ItemTier.Tier2)
                    {
                        Tier2Options[count2] = new PickupPickerController.Option()
                        {
                            available = true,
                            pickupIndex = PickupCatalog.FindPickupIndex(itemIndex)
                        };
                        Tier2Removal[count2] = itemIndex;
                        count2++;
                    }
                    if (temptier == ItemTier.Tier3)
                    {
                        Tier3Options[count3] = new PickupPickerController.Option()
                        {
                            available = true,
                            pickupIndex = PickupCatalog.FindPickupIndex(itemIndex)
                        };
                        Tier3Removal[count3] = itemIndex;
                        count3++;
                    } 
                }
                else if (tempBase.ItemType == ItemCatType.gacha)
                {
                    IndexTierDict.Add(itemIndex, temptier);
                }
            }
            // Runs only after the tier arrays and both dictionaries are filled.
            GachaSelect.Init();
        }

        /// <summary>
        /// Appends the item to itemList when enabled is true and sets AIBlacklisted when the
        /// blacklist flag is true.
        /// </summary>
        public void ValidateItem(ItemBase item, List<ItemBase> itemList)
        {
            var enabled = true;
            var mysticsHasBlacklist = false;

            if (enabled)
            {
                itemList.Add(item);
                if (mysticsHasBlacklist)
                {
                    item.AIBlacklisted = true;
                }
            }
        }

        /// <summary>
        /// Builds the throw skill: a SkillDef that starts ThrowSkill on the "Weapon" state machine,
        /// with its name and description tokens registered.
        /// </summary>
        public void CreateSkills()
        {

            // The state type is registered with LoadoutAPI before the SkillDef refers to it.
            LoadoutAPI.AddSkill(typeof(EntityStates.ArmsStates.ThrowSkill));

            ThrowSkillDef = ScriptableObject.CreateInstance<SkillDef>();
            ThrowSkillDef.activationState = new SerializableEntityStateType(typeof(EntityStates.ArmsStates.ThrowSkill));

            string catscriptionText = "Throw the child. Effects and Damage are dependent on " +
                "which cats you're holding. ";
            LanguageAPI.Add("OVERRIDE_THROWSKILL_NAME", "Throw");
            LanguageAPI.Add("OVERRIDE_THROWSKILL_DESCRIPTION", catscriptionText);

            ThrowSkillDef.activationStateMachineName = "Weapon";
            // One stock, one consumed per use and one restored per recharge, with a recharge
            // interval of zero.
            ThrowSkillDef.baseMaxStock = 1;
            ThrowSkillDef.baseRechargeInterval = 0;
            ThrowSkillDef.beginSkillCooldownOnSkillEnd = false;
            ThrowSkillDef.canceledFromSprinting = false;
            ThrowSkillDef.fullRestockOnAssign = true;
            ThrowSkillDef.interruptPriority = InterruptPriority.Death;
            ThrowSkillDef.isBullets = false;
            ThrowSkillDef.isCombatSkill = true;
            ThrowSkillDef.mustKeyPress = false;
            ThrowSkillDef.noSprint = false;
            ThrowSkillDef.rechargeStock = 1;
            ThrowSkillDef.requiredStock = 1;
            ThrowSkillDef.shootDelay = 0.1f;
            ThrowSkillDef.stockToConsume = 1;
            ThrowSkillDef.icon = Assets.iconSkill;
            ThrowSkillDef.skillDescriptionToken = "OVERRIDE_THROWSKILL_DESCRIPTION";
            ThrowSkillDef.skillName = "OVERRIDE_THROWSKILL_NAME";
            ThrowSkillDef.skillNameToken = "OVERRIDE_THROWSKILL_NAME";

            // Registered only after every field above has been set.
            LoadoutAPI.AddSkillDef(ThrowSkillDef);
        }
    }
}
