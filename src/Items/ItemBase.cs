/*
 * Sets out what each item of the plugin supplies: texts, tier, category, model and icon paths,
 * display rules, config and hooks. A subclass calls CreateLang to register its four texts under
 * tokens built from ItemLangTokenName. It then calls CreateItem to build an ItemDef that points at
 * those same tokens and registers it with ItemAPI. The returned index is kept for GetItemIndex and
 * stays ItemIndex.None until CreateItem has run.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;

namespace Arms.Items
{
    /// <summary>
    /// Base of every cat item: its texts, tier, type and assets, and its registration with ItemAPI.
    /// </summary>
    public abstract class ItemBase
    {
        public abstract string ItemName { get; }
        public abstract string ItemLangTokenName { get; }
        public abstract string ItemPickupDesc { get; }
        public abstract string ItemFullDescription { get; }
        public abstract string ItemLore { get; }

        public abstract ItemTier Tier { get; }
        public abstract ItemCatType ItemType { get; }

        public abstract string ItemModelPath { get; }
        public abstract string ItemIconPath { get; }

        /// <summary>
        /// Read only inside CreateItem, so it has to be set before that call; otherwise the ItemDef
        /// keeps its default tags.
        /// </summary>
        public bool AIBlacklisted;

        private ItemIndex itemIndex = ItemIndex.None;

        public abstract void Init(ConfigFile config);

        public abstract void Hooks();

        public abstract ItemDisplayRuleDict CreateItemDisplayRules();

        // Registers the texts under ITEM_<ItemLangTokenName>_NAME, _PICKUP, _DESCRIPTION and _LORE.
        protected void CreateLang()
        {
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_NAME", ItemName);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_PICKUP", ItemPickupDesc);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_DESCRIPTION", ItemFullDescription);
            LanguageAPI.Add("ITEM_" + ItemLangTokenName + "_LORE", ItemLore);
        }

        protected void CreateItem()
        {
            // The tokens must match the ones CreateLang registers; for example, ItemLangTokenName
            // "CAT" gives nameToken "ITEM_CAT_NAME".
            ItemDef itemDef = new ItemDef()
            {
                name = "ITEM_" + ItemLangTokenName,
                nameToken = "ITEM_" + ItemLangTokenName + "_NAME",
                pickupToken = "ITEM_" + ItemLangTokenName + "_PICKUP",
                descriptionToken = "ITEM_" + ItemLangTokenName + "_DESCRIPTION",
                loreToken = "ITEM_" + ItemLangTokenName + "_LORE",
                tier = Tier,
                pickupModelPath = ItemModelPath,
                pickupIconPath = ItemIconPath,
            };
            if (AIBlacklisted)
            {
                itemDef.tags = new ItemTag[] { ItemTag.AIBlacklist };
            }
            // CreateItemDisplayRules is called here, once per CreateItem call.
            itemIndex = ItemAPI.Add(new CustomItem(itemDef, CreateItemDisplayRules()));
        }

        /// <summary>
        /// Gives ItemIndex.None for an item whose CreateItem has not run; a null item throws
        /// NullReferenceException.
        /// </summary>
        public static ItemIndex GetItemIndex(ItemBase item)
        {
            return item.itemIndex;
        }
    }
}
