/*
 * Measures what a thrown body does when it strikes something: damage to the bodies it hits and to
 * itself, hits on walls, the effect of each cat on impact, map zones and the throw timing out.
 * Deaths are recorded through GlobalEventManager.onCharacterDeathGlobal, which is subscribed in
 * the constructor and unsubscribed in Dispose before the base cleanup, so a handler cannot outlive
 * its test. The tests take 1000 as full health and expect 1000 minus the computed damage. Thrown
 * places a monster 4 units ahead of the player and throws it along Z.
 */
using System.Collections.Generic;
using System.Linq;
using Arms;
using RoR2;
using UnityEngine;
using Xunit;

namespace Arms.Tests
{
    public class ImpactTests : HostTest
    {
        /// <summary>
        /// Holds every death report raised during one test, in the order they were raised.
        /// </summary>
        private readonly List<DamageReport> kills = new List<DamageReport>();

        public ImpactTests()
        {
            GlobalEventManager.onCharacterDeathGlobal += kills.Add;
        }

        public override void Dispose()
        {
            // The method group builds a delegate with the same target and method as the one added,
            // so -= removes the subscription.
            GlobalEventManager.onCharacterDeathGlobal -= kills.Add;
            base.Dispose();
        }

        [Fact]
        public void ThrownBodyDamagesTheBodyItStrikesAndItself()
        {
            CharacterBody player = Player("Suspicious Cat");
            // Sits in the flight path at z = 10. Within half a second both the victim and the
            // thrown body lose 24 health and the throw ends.
            CharacterBody victim = Body("MonsterBody", new Vector3(0f, 3f, 10f));
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(0.5f);
            Near(1000f - 24f, victim.healthComponent.health);
            Near(1000f - 24f, monster.healthComponent.health);
            Assert.False(Controller(monster).isBeingThrown);
        }

        [Fact]
        public void HeavyBodyStrikesEachBodyOnceUpToItsMass()
        {
            CharacterBody player = Player("Suspicious Cat", "Heavy Cat");
            // Four monsters at z = 9, 14, 19 and 24 along the path.
            CharacterBody[] victims = Enumerable.Range(1, 4).Select(i => Body("MonsterBody", new Vector3(0f, 3f, 4f + 5f * i))).ToArray();
            CharacterBody monster = Thrown(player, "BigMonsterBody");
            Engine.StepSeconds(2f);
            // Mass 300 at 20 units/s on mass 100: 2 * 75 * 20 / 100 * 12 * 0.05 = 18 for each of ceil(300 / 100) bodies.
            for (int i = 0; i < 3; i++)
            {
                Near(1000f - 18f, victims[i].healthComponent.health);
            }
            // The fourth body is beyond the number of bodies this mass can strike and keeps full
            // health.
            Assert.Equal(1000f, victims[3].healthComponent.health);
            Assert.False(Controller(monster).isBeingThrown);
        }

        [Fact]
        public void TeammatesTakeNoDamageWhileHarmTeammatesIsFalse()
        {
            CharacterBody player = Player("Suspicious Cat");
            // A player-team body in the path is left unharmed, yet the thrown body still takes its
            // 24 damage, so the impact itself is still counted.
            CharacterBody mate = Body("PlayerBody", new Vector3(0f, 3f, 10f), TeamIndex.Player);
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(0.5f);
            Assert.Equal(1000f, mate.healthComponent.health);
            Near(1000f - 24f, monster.healthComponent.health);
        }

        [Fact]
        public void ThrowIntoAWallDamagesTheBodyAndEndsTheThrow()
        {
            CharacterBody player = Player("Suspicious Cat");
            // A slab 1 unit thick at z = 12 that spans 20 by 20 across the path.
            Wall(new Vector3(0f, 3f, 12f), new Vector3(20f, 20f, 1f));
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(0.5f);
            // 100 * 40 * 12 * 3 / 8000
            Near(1000f - 18f, monster.healthComponent.health);
            Assert.False(Controller(monster).isBeingThrown);
        }

        [Fact]
        public void AngryCatRunsOnKillEffectsOnImpact()
        {
            CharacterBody player = Player("Suspicious Cat", "Angry Cat");
            Wall(new Vector3(0f, 3f, 12f), new Vector3(20f, 20f, 1f));
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(0.5f);
            // Exactly one death report is raised. The player is the attacker and the thrown body's
            // health component is the victim.
            DamageReport kill = Assert.Single(kills);
            Assert.Same(player.gameObject, kill.attacker);
            Assert.Same(monster.healthComponent, kill.victim);
        }

        [Fact]
        public void FlyingCatPlacesAFireworkLauncher()
        {
            CharacterBody player = Player("Suspicious Cat", "Flying Cat");
            Wall(new Vector3(0f, 3f, 12f), new Vector3(20f, 20f, 1f));
            Thrown(player);
            Engine.StepSeconds(0.5f);
            // A single launcher owned by the player is left on impact, with 8 remaining.
            FireworkLauncher launcher = Assert.Single(Object.FindObjectsOfType<FireworkLauncher>());
            Assert.Equal(8, launcher.remaining);
            Assert.Same(player.gameObject, launcher.owner);
        }

        [Fact]
        public void AmphibiousCatSpawnsAnAlliedSquidTurret()
        {
            CharacterBody player = Player("Suspicious Cat", "Amphibious Cat");
            Wall(new Vector3(0f, 3f, 12f), new Vector3(20f, 20f, 1f));
            CharacterBody monster = Thrown(player);
            // Steps at most 25 frames and stops in the frame the squid turret first appears.
            for (int frame = 0; frame < 25 && !Squid(); frame++)
            {
                Engine.Step();
            }
            CharacterMaster squid = Assert.Single(Object.FindObjectsOfType<CharacterMaster>(), m => m.bodyPrefab.name == "SquidTurretBody");
            // The turret joins the player's team and carries 30 HealthDecay and 10
            // BoostAttackSpeed. It stands between 5 and 35 units from the impact.
            Assert.Equal(TeamIndex.Player, squid.GetBody().teamComponent.teamIndex);
            Assert.Equal(30, squid.inventory.GetItemCount(ItemIndex.HealthDecay));
            Assert.Equal(10, squid.inventory.GetItemCount(ItemIndex.BoostAttackSpeed));
            // Measured in the frame of the impact.
            Assert.InRange(Vector3.Distance(squid.GetBody().transform.position, monster.transform.position), 4.99f, 35.01f);
        }

        private static bool Squid() => Object.FindObjectsOfType<CharacterMaster>().Any(m => m.bodyPrefab.name == "SquidTurretBody");

        [Fact]
        public void MetronomeCatRepeatsTheEventsDuringTheFlight()
        {
            // No Suspicious Cat is in the inventory, yet the grab still succeeds with Angry and
            // Metronome cats alone.
            CharacterBody player = Player("Angry Cat", "Metronome Cat", "Metronome Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            List<float> times = new List<float>();
            void Record(DamageReport report) => times.Add(Time.fixedTime);
            GlobalEventManager.onCharacterDeathGlobal += Record;
            // PressPrimary steps once, so the throw begins at the next fixed step, and the times
            // are measured from there.
            float start = Time.fixedTime + Time.fixedDeltaTime;
            PressPrimary(player);
            Engine.StepSeconds(1.2f);
            GlobalEventManager.onCharacterDeathGlobal -= Record;
            // Interval 0.5^(2-1) = 0.5 s, the first after a fifth of it.
            Assert.Equal(3, times.Count);
            Near(0.1f, times[0] - start, 0.03f);
            Near(0.5f, times[1] - times[0], 0.03f);
            Near(0.5f, times[2] - times[1], 0.03f);
        }

        [Fact]
        public void NavigationCatMarksTheTargetAndHomesOnIt()
        {
            CharacterBody player = Player("Suspicious Cat", "Cat Navigation Computer");
            // The target sits 4 units off the aim line at z = 30. The aside body is closer but far
            // to the side, and it is the target that gets marked.
            CharacterBody target = Body("MonsterBody", new Vector3(4f, 3f, 30f));
            CharacterBody aside = Body("MonsterBody", new Vector3(20f, 1f, 10f));
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            Engine.Step();
            // One step after the grab, the marker appears on the target at scale 2.
            GameObject indicator = Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "targetParticle(Clone)");
            Assert.Equal(target.transform.position, indicator.transform.position);
            Assert.Equal(Vector3.one * 2f, indicator.transform.localScale);

            PressPrimary(player);
            Engine.StepSeconds(1f);
            // After the throw the marker is destroyed and only the target is hit, so the body has
            // homed onto it.
            Assert.False(indicator);
            Assert.True(target.healthComponent.health < 1000f);
            Assert.Equal(1000f, aside.healthComponent.health);
        }

        [Fact]
        public void ThrownBodyEnteringAMapZoneStopsWhereTheGamePutsIt()
        {
            CharacterBody player = Player("Suspicious Cat");
            // A 2-unit-thick trigger across the path at z = 15, with a MapZone that sends bodies
            // to (0, 1, -10).
            GameObject zone = new GameObject("Zone");
            zone.transform.position = new Vector3(0f, 3f, 15f);
            zone.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 2f);
            zone.GetComponent<BoxCollider>().isTrigger = true;
            GameObject destination = new GameObject("Destination");
            destination.transform.position = new Vector3(0f, 1f, -10f);
            zone.AddComponent<MapZone>().destination = destination.transform;
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(1f);
            Vector3 stopped = monster.transform.position;
            // The body ends within 1 unit of the destination, its throw is cleared and its
            // velocity is zeroed. It then stays put for another half second instead of carrying
            // on.
            Assert.InRange(Vector3.Distance(destination.transform.position, stopped), 0f, 1f);
            Assert.False(Controller(monster).isBeingThrown);
            Assert.Equal(Vector3.zero, monster.characterMotor.velocity);
            Engine.StepSeconds(0.5f);
            Assert.Equal(stopped, monster.transform.position);
        }

        [Fact]
        public void ThrowEndsWhenItsTimeRunsOutAndRunsItsImpactEvents()
        {
            // Nothing is in the path, so only the time limit can end this throw.
            CharacterBody player = Player("Suspicious Cat", "Angry Cat");
            CharacterBody monster = Thrown(player);
            Engine.StepSeconds(3.4f);
            // At 3.4 s the body is still flying and nothing has been killed. By 3.6 s the throw
            // has ended and one death report exists, which shows a timed-out throw still runs its
            // impact events.
            Assert.True(Controller(monster).isBeingThrown);
            Assert.Empty(kills);
            Engine.StepSeconds(0.2f);
            Assert.False(Controller(monster).isBeingThrown);
            Assert.Single(kills);
        }
    }
}
