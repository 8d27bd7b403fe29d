/*
 * Checks that, once the plugin has loaded in the test host, its config file, language tokens,
 * asset materials, throw skill, items and hooks are all in place. The first test inspects
 * load-time results. The second checks what the catalog hooks did to each body prefab and to the
 * tier option and removal arrays. The third turns the plugin off, rebuilds the body catalog with
 * an extra prefab, and restores the shared host state in a finally block so later tests see the
 * original catalog.
 */
using System.IO;
using System.Linq;
using Arms;
using Arms.Items;
using EntityStates.ArmsStates;
using R2API;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Arms.Tests
{
    public class LoadTests : HostTest
    {
        [Fact]
        public void LoadReadsConfigAndRegistersTokensSkillItemsAndHooks()
        {
            // The file is read from disk, so these asserts check the defaults actually written
            // out; the bound entry is then checked separately against the same value.
            string config = File.ReadAllText(Host.ConfigFile);
            Assert.Contains("Grab Teammates = false", config);
            Assert.Contains("Harm Teammates = false", config);
            Assert.False(ArmsMain.teamCanBeGrabbed.Value);
            Assert.Equal("Pick up child", Language.GetString("GRAB_INTERACTION"));
            Assert.Equal("Pick up child", Language.GetString("GRAB_CONTEXT"));
            Assert.Equal("Child too heavy", Language.GetString("CANT_GRAB_INTERACTION"));
            Assert.Equal("Child too heavy", Language.GetString("CANT_GRAB_CONTEXT"));
            Assert.Equal("Drop child", Language.GetString("DROP_INTERACTION"));
            Assert.Equal("Drop child", Language.GetString("DROP_CONTEXT"));
            Assert.Equal("Throw", Language.GetString("OVERRIDE_THROWSKILL_NAME"));

            // Every material in the bundle must end up on the hgstandard shader with smoothness
            // 0.8; an empty bundle would pass this loop without checking anything.
            foreach (Material material in Assets.MainAssetBundle.LoadAllAssets<Material>())
            {
                Assert.Equal("hgstandard", material.shader.name);
                Assert.Equal(0.8f, material.GetFloat("_Smoothness"));
            }
            Assert.Equal(typeof(ThrowSkill), ArmsMain.ThrowSkillDef.activationState.stateType);
            Assert.Equal("Weapon", ArmsMain.ThrowSkillDef.activationStateMachineName);
            Assert.Equal("throwIcon", ArmsMain.ThrowSkillDef.icon.name);
            Assert.Contains(typeof(ThrowSkill), LoadoutAPI.AddedStates);
            Assert.Contains(ArmsMain.ThrowSkillDef, LoadoutAPI.AddedSkillDefs);

            // Assert.Equal compares the sequences element by element, so the order in which
            // ArmsMain.Items is built is part of what is tested.
            Assert.Equal(new[] { "Suspicious Cat", "Heavy Cat", "Tall Cat", "Cat Navigation Computer", "Angry Cat", "Amphibious Cat",
                "Flying Cat", "Metronome Cat", "GachaT1", "GachaT2", "GachaT3" }, ArmsMain.Items.Select(i => i.ItemName));
            foreach (ItemBase item in ArmsMain.Items)
            {
                ItemDef def = ItemCatalog.GetItemDef(ItemBase.GetItemIndex(item));
                Assert.Equal(item.Tier, def.tier);
                // The name token is built from ItemLangTokenName, while the other three texts are
                // looked up through the tokens stored on the catalog's ItemDef.
                Assert.Equal(item.ItemName, Language.GetString("ITEM_" + item.ItemLangTokenName + "_NAME"));
                Assert.Equal(item.ItemPickupDesc, Language.GetString(def.pickupToken));
                Assert.Equal(item.ItemFullDescription, Language.GetString(def.descriptionToken));
                Assert.Equal(item.ItemLore, Language.GetString(def.loreToken));
                Assert.NotNull(Resources.Load<GameObject>(def.pickupModelPath));
                Assert.NotNull(Resources.Load<Sprite>(def.pickupIconPath));
            }
            // Looking the item up by name cross-checks NameIndexDict against the tier the catalog
            // actually holds.
            Assert.Equal(ItemTier.Tier2, ItemCatalog.GetItemDef(ArmsMain.NameIndexDict["Suspicious Cat"]).tier);
            Assert.NotNull(Resources.Load<GameObject>("@ArmsPluginResources:Assets/ArmsAssets/Models/Follower2.prefab").GetComponent<CatFollower>());

            // The plugin's hook on OnClientConnect keeps the game's own handling from running.
            NetworkConnection connection = new NetworkConnection();
            new GameObject("Manager").AddComponent<GameNetworkManager>().OnClientConnect(connection);
            Assert.False(connection.isReady);
        }

        [Fact]
        public void CatalogHooksEquipBodiesAndBuildOptions()
        {
            // Each body prefab in the catalog must have been given all of these components, with
            // the highlight starting off.
            foreach (GameObject body in BodyCatalog.allBodyPrefabs)
            {
                Assert.NotNull(body.GetComponent<ThrowabilityController>());
                Highlight highlight = body.GetComponent<Highlight>();
                Assert.Equal(Highlight.HighlightColor.interactive, highlight.highlightColor);
                Assert.False(highlight.isOn);
                Assert.Equal(1f, highlight.strength);
                Assert.Equal("GRAB_INTERACTION", body.GetComponent<GenericDisplayNameProvider>().displayToken);
                Assert.Same(body, body.GetComponent<EntityLocator>().entity);
            }

            // Local helpers that turn names into ItemIndex values; an unknown name throws from the
            // dictionary lookup and fails the test.
            ItemIndex[] Indices(params string[] names) => names.Select(n => ArmsMain.NameIndexDict[n]).ToArray();
            ItemIndex[] OptionItems(PickupPickerController.Option[] options) => options.Select(o => o.pickupIndex.itemIndex).ToArray();
            // Each tier's option array and removal array must hold the same items in the same
            // order, e.g. Tier2 is Amphibious Cat then Flying Cat.
            Assert.Equal(Indices("Angry Cat"), OptionItems(ArmsMain.Tier1Options));
            Assert.Equal(Indices("Amphibious Cat", "Flying Cat"), OptionItems(ArmsMain.Tier2Options));
            Assert.Equal(Indices("Cat Navigation Computer", "Metronome Cat"), OptionItems(ArmsMain.Tier3Options));
            Assert.Equal(Indices("Angry Cat"), ArmsMain.Tier1Removal);
            Assert.Equal(Indices("Amphibious Cat", "Flying Cat"), ArmsMain.Tier2Removal);
            Assert.Equal(Indices("Cat Navigation Computer", "Metronome Cat"), ArmsMain.Tier3Removal);
            Assert.All(ArmsMain.Tier2Options, o => Assert.True(o.available));

            // NameIndexDict covers all 11 items named in the first test, but IndexTierDict keys
            // only 8 of them, leaving out Suspicious, Heavy and Tall Cat, in a fixed order.
            Assert.Equal(11, ArmsMain.NameIndexDict.Count);
            Assert.Equal(Indices("Cat Navigation Computer", "Angry Cat", "Amphibious Cat", "Flying Cat", "Metronome Cat", "GachaT1", "GachaT2", "GachaT3"),
                ArmsMain.IndexTierDict.Keys.ToArray());
            Assert.Equal(ItemTier.Tier3, ArmsMain.IndexTierDict[ArmsMain.NameIndexDict["GachaT3"]]);
        }

        [Fact]
        public void DisabledPluginNoLongerEquipsBodies()
        {
            GameObject newBody = GameContent.BodyPrefab("LaterBody", 100f, 12f);
            GameContent.bodyPrefabs.Add(newBody);
            try
            {
                // With the plugin disabled before Init, the new body still enters the catalog but
                // gets none of the plugin's components.
                Host.Plugin.enabled = false;
                BodyCatalog.Init();
                Assert.Contains(newBody, BodyCatalog.allBodyPrefabs);
                Assert.Null(newBody.GetComponent<ThrowabilityController>());
                Assert.Null(newBody.GetComponent<EntityLocator>());
            }
            finally
            {
                // Removing the prefab, re-enabling the plugin and running Init again rebuilds the
                // shared catalog as it was, even if an assert above failed.
                GameContent.bodyPrefabs.Remove(newBody);
                Host.Plugin.enabled = true;
                BodyCatalog.Init();
            }
        }
    }
}
