// Stand-in for R2API: the submodules the plugin calls (language, resources, items, item drops,
// prefabs, loadouts). Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    public static class LanguageAPI
    {
        public static void Add(string token, string text) => Language.strings[token] = text;
    }

    public static class NetworkingAPI
    {
    }

    public interface IResourceProvider
    {
        string ModPrefix { get; }
        UnityEngine.Object Load(string path, Type type);
    }

    public class AssetBundleResourcesProvider : IResourceProvider
    {
        private readonly AssetBundle bundle;
        public string ModPrefix { get; }

        public AssetBundleResourcesProvider(string prefix, AssetBundle bundle)
        {
            ModPrefix = prefix;
            this.bundle = bundle;
        }

        public UnityEngine.Object Load(string path, Type type) => bundle.LoadAsset(path, type);
    }

    public static class ResourcesAPI
    {
        private static readonly Dictionary<string, IResourceProvider> providers = new Dictionary<string, IResourceProvider>();

        public static void AddProvider(IResourceProvider provider) => providers[provider.ModPrefix] = provider;

        internal static UnityEngine.Object Load(string prefix, string path, Type type) =>
            providers.TryGetValue(prefix, out IResourceProvider provider) ? provider.Load(path, type) : null;
    }

    public class ItemDisplayRuleDict
    {
        public ItemDisplayRule[] DefaultRules;

        public ItemDisplayRuleDict(params ItemDisplayRule[] defaultRules)
        {
            DefaultRules = defaultRules;
        }
    }

    public class CustomItem
    {
        public ItemDef ItemDef;
        public ItemDisplayRuleDict ItemDisplayRules;

        public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules)
        {
            ItemDef = itemDef;
            ItemDisplayRules = itemDisplayRules;
        }
    }

    public static class ItemAPI
    {
        internal static readonly Dictionary<ItemIndex, ItemDisplayRuleDict> displayRules = new Dictionary<ItemIndex, ItemDisplayRuleDict>();

        /// <summary>Adds the item to the catalog and keeps its display rules; returns its index.</summary>
        public static ItemIndex Add(CustomItem item)
        {
            ItemIndex index = ItemCatalog.Register(item.ItemDef);
            displayRules[index] = item.ItemDisplayRules;
            return index;
        }
    }

    public static class ItemDropAPI
    {
        internal static readonly List<ItemIndex> removed = new List<ItemIndex>();

        /// <summary>
        /// The tier argument is unused: each index is kept out of whichever tier list it would fall
        /// in, while R2API files the removals under the named tier.
        /// </summary>
        public static void RemoveFromDefaultByTier(ItemTier tier, params ItemIndex[] items) => removed.AddRange(items);
    }

    public static class PrefabAPI
    {
        /// <summary>
        /// Only copies and renames; R2API's version also registers the clone as a network prefab
        /// unless told not to.
        /// </summary>
        public static GameObject InstantiateClone(GameObject original, string name)
        {
            GameObject copy = UnityEngine.Object.Instantiate(original);
            copy.name = name;
            return copy;
        }
    }

    public static class LoadoutAPI
    {
        public static readonly List<Type> AddedStates = new List<Type>();
        public static readonly List<SkillDef> AddedSkillDefs = new List<SkillDef>();

        public static bool AddSkill(Type state)
        {
            AddedStates.Add(state);
            return true;
        }

        public static bool AddSkillDef(SkillDef skillDef)
        {
            AddedSkillDefs.Add(skillDef);
            return true;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel
    {
        NoNeedForSync,
        EveryoneMustHaveMod,
    }

    public enum VersionStrictness
    {
        DifferentModVersionsAreOk,
        EveryoneNeedSameModVersion,
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// Both arguments are discarded here; R2API keeps them to decide whether clients must have
        /// the mod and which version.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public string[] SubmoduleNames { get; }

        public R2APISubmoduleDependency(params string[] submoduleNames)
        {
            SubmoduleNames = submoduleNames;
        }
    }

    public static class CommandHelper
    {
    }
}
