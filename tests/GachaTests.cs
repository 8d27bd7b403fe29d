/*
 * Checks how item drops are rewritten when they land. Each test drops a pickup above the floor
 * that the constructor builds, lets it settle for a second, then counts the PickupPickerController
 * cubes and GenericPickupController pickups in the scene. Gacha and modifier-cat drops are
 * expected to become cubes that offer cat items. Other items become cubes only when the seeded
 * roll is under 0.05, and equipment and lunar drops never do. The run's drop lists and the cat
 * display that follows its carrier are checked as well. The counts work because HostTest destroys
 * each test's new root objects afterwards.
 */
using System;
using System.Linq;
using Arms;
using RoR2;
using UnityEngine;
using Xunit;

namespace Arms.Tests
{
    public class GachaTests : HostTest
    {
        /// <summary>
        /// Goes from a display name through ArmsMain.NameIndexDict to an item index and then to its
        /// catalog pickup. A name missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        private static PickupIndex Pickup(string itemName) => PickupCatalog.FindPickupIndex(ArmsMain.NameIndexDict[itemName]);

        /// <summary>
        /// Keeps the options in their stored order, so the array assertions check both which cats
        /// are offered and their order.
        /// </summary>
        private static ItemIndex[] Items(PickupPickerController cube) => cube.options.Select(o => o.pickupIndex.itemIndex).ToArray();

        /// <summary>Drops the pickup onto the floor and lets it land.</summary>
        private static void Drop(PickupIndex pickup)
        {
            // Starts 3 units above the floor's top face at y = 0 with no launch velocity, so the
            // droplet simply falls.
            PickupDropletController.CreatePickupDroplet(pickup, new Vector3(0f, 3f, 0f), Vector3.zero);
            // The tests count on one simulated second being enough for the droplet to land and
            // turn into either a pickup or a cube.
            Engine.StepSeconds(1f);
        }

        /// <summary>Seeds the engine's random numbers so that the next roll is, or is not, under the 0.05 chance.</summary>
        private static void NextRoll(Func<float, bool> fits)
        {
            // Tries seeds 0, 1, 2 and so on with no upper bound. The loop ends only when a seed's
            // first Range(0, 1) value satisfies the predicate, so a predicate that no value can
            // meet would loop forever.
            for (int seed = 0; ; seed++)
            {
                UnityEngine.Random.InitState(seed);
                if (fits(UnityEngine.Random.Range(0f, 1f)))
                {
                    // Seeding again with the same seed rewinds the generator. The first value
                    // drawn after this is the one just tested, and the drop code's chance check is
                    // expected to be that next draw.
                    UnityEngine.Random.InitState(seed);
                    return;
                }
            }
        }

        public GachaTests()
        {
            // The slab is centred at y = -0.5 and is 1 thick, so its top sits at y = 0. Its 100 by
            // 100 extent catches every drop at the origin.
            Wall(new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
        }

        [Fact]
        public void GachaAndModifierDropsBecomeCommandCubes()
        {
            // A tier-2 gacha drop must leave exactly one cube and no plain pickup. The cube keeps
            // the gacha's own pickup index and offers the two listed cats in that order.
            Drop(Pickup("GachaT2"));
            PickupPickerController cube = Assert.Single(UnityEngine.Object.FindObjectsOfType<PickupPickerController>());
            Assert.Equal(Pickup("GachaT2"), cube.GetComponent<PickupIndexNetworker>().NetworkpickupIndex);
            Assert.Equal(new[] { ArmsMain.NameIndexDict["Amphibious Cat"], ArmsMain.NameIndexDict["Flying Cat"] }, Items(cube));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<GenericPickupController>());

            // Unity's Destroy takes effect at the end of the frame. The one-second step inside
            // Drop therefore clears this cube before Assert.Single looks again.
            UnityEngine.Object.Destroy(cube.gameObject);
            // A modifier cat dropped on its own also becomes a cube, and that cube offers only
            // itself.
            Drop(Pickup("Angry Cat"));
            cube = Assert.Single(UnityEngine.Object.FindObjectsOfType<PickupPickerController>());
            Assert.Equal(new[] { ArmsMain.NameIndexDict["Angry Cat"] }, Items(cube));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<GenericPickupController>());
        }

        [Fact]
        public void ModifierCatsAreMissingFromTheDropLists()
        {
            // Modifier cats must be absent from their tier lists while plain cats and a vanilla
            // item remain, so only those specific entries are taken out.
            Run run = Run.instance;
            Assert.DoesNotContain(Pickup("Angry Cat"), run.availableTier1DropList);
            Assert.Contains(Pickup("Tall Cat"), run.availableTier1DropList);
            Assert.DoesNotContain(Pickup("Amphibious Cat"), run.availableTier2DropList);
            Assert.DoesNotContain(Pickup("Flying Cat"), run.availableTier2DropList);
            Assert.Contains(Pickup("Suspicious Cat"), run.availableTier2DropList);
            Assert.DoesNotContain(Pickup("Cat Navigation Computer"), run.availableTier3DropList);
            Assert.DoesNotContain(Pickup("Metronome Cat"), run.availableTier3DropList);
            Assert.Contains(PickupCatalog.FindPickupIndex(ItemIndex.Behemoth), run.availableTier3DropList);
        }

        [Fact]
        public void OtherItemBecomesACubeOnlyOnTheChance()
        {
            PickupIndex syringe = PickupCatalog.FindPickupIndex(ItemIndex.Syringe);
            // First drop with the roll forced at or above 0.05: the syringe must stay an ordinary
            // pickup.
            NextRoll(roll => roll >= 0.05f);
            Drop(syringe);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<PickupPickerController>());
            Assert.Equal(syringe, Assert.Single(UnityEngine.Object.FindObjectsOfType<GenericPickupController>()).pickupIndex);

            // Second drop with the roll forced under 0.05: a cube offering Angry Cat appears. The
            // single pickup counted afterwards is the syringe left by the first drop, so the
            // converted drop adds no pickup.
            NextRoll(roll => roll < 0.05f);
            Drop(syringe);
            PickupPickerController cube = Assert.Single(UnityEngine.Object.FindObjectsOfType<PickupPickerController>());
            Assert.Equal(new[] { ArmsMain.NameIndexDict["Angry Cat"] }, Items(cube));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<GenericPickupController>());
        }

        [Fact]
        public void EquipmentAndLunarDropsStayAsTheyAre()
        {
            PickupIndex[] drops = { PickupCatalog.FindPickupIndex(EquipmentIndex.CommandMissile), PickupCatalog.FindPickupIndex(ItemIndex.LunarDagger) };
            foreach (PickupIndex drop in drops)
            {
                // The roll is forced under the chance for both drops, so only the kind of pickup
                // can be what keeps them from becoming cubes.
                NextRoll(roll => roll < 0.05f);
                Drop(drop);
            }
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<PickupPickerController>());
            Assert.Equal(drops, UnityEngine.Object.FindObjectsOfType<GenericPickupController>().Select(p => p.pickupIndex));
        }

        [Fact]
        public void CatDisplayTrailsItsCarrier()
        {
            // Heavy Cat should get a CatFollower under the model's "Base" child at local (-0.8, 0,
            // 1) and scale 0.15, targeting its own object. A separate mdlCat2 clone starts at the
            // display's position.
            CharacterBody player = Player("Heavy Cat");
            Transform bottom = player.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild("Base");
            CatFollower display = Assert.Single(bottom.GetComponentsInChildren<CatFollower>());
            Assert.Equal(new Vector3(-0.8f, 0f, 1f), display.transform.localPosition);
            Assert.Equal(Vector3.one * 0.15f, display.transform.localScale);
            Assert.Same(display.gameObject, display.targetObject);
            GameObject cat = Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>(), g => g.name == "mdlCat2(Clone)");
            Assert.Equal(display.transform.position, cat.transform.position);

            // The player is moved 10 units. After one step the display has moved with it, but the
            // cat is still 9 to 9.99 units behind, so the cat moves a little each frame instead of
            // jumping.
            player.characterMotor.Motor.SetPosition(new Vector3(10f, 1f, 0f));
            Engine.Step();
            float gap = Vector3.Distance(display.transform.position, cat.transform.position);
            Assert.InRange(gap, 9f, 9.99f);
            Engine.StepSeconds(0.5f);
            // Half a second later the gap has shrunk but not closed. After four more seconds the
            // cat sits exactly on the display, and its rotation matches the display's turned 90
            // degrees about Z, within 0.1 degrees.
            Assert.InRange(Vector3.Distance(display.transform.position, cat.transform.position), 0.1f, gap);
            Engine.StepSeconds(4f);
            Assert.Equal(display.transform.position, cat.transform.position);
            Assert.InRange(Quaternion.Angle(display.transform.rotation * Quaternion.Euler(0f, 0f, 90f), cat.transform.rotation), 0f, 0.1f);

            // A destroyed Unity object compares false. Both asserts pass with no step in between,
            // so removing the item is expected to remove the display and the cat at once.
            player.inventory.RemoveItem(ArmsMain.NameIndexDict["Heavy Cat"]);
            Assert.False(display);
            Assert.False(cat);
        }
    }
}
