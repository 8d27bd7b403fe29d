/*
 * Tests grabbing and throwing through ThrowabilityController. A player holding cat items interacts
 * with a body to hold it, which swaps its primary skill to ArmsMain.ThrowSkillDef. Pressing
 * primary, or releasing secondary under ThrowSkill2, throws the held body. Holder and held
 * controllers point at each other through p_controller and h_controller, and the tests check that
 * grabbing sets both sides and that dropping, losing cats or a throw message clears them.
 * GetCatPowerInfo adds up each cat's contribution into the limits that decide what can be grabbed
 * and how far it flies. Host's config turns Grab Teammates off, and one test depends on that.
 */
using Arms;
using Arms.Math;
using EntityStates;
using EntityStates.ArmsStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Arms.Tests
{
    public class GrabTests : HostTest
    {
        [Fact]
        public void CatPowerAddsUpEachCat()
        {
            // Carries one Suspicious, two Heavy, three Tall, one Angry, two Flying, one
            // Amphibious, one Navigation and two Metronome cats.
            CharacterBody player = Player("Suspicious Cat", "Heavy Cat", "Heavy Cat", "Tall Cat", "Tall Cat", "Tall Cat", "Angry Cat",
                "Flying Cat", "Flying Cat", "Amphibious Cat", "Cat Navigation Computer", "Metronome Cat", "Metronome Cat");
            ThrowabilityController.CatPowerInfo power = Controller(player).GetCatPowerInfo(Controller(player));
            Assert.True(power.canGrab);
            // The expected sums come to a mass limit of 3100, an impulse of 260 times 100 (26000)
            // and a base time of 37.5. Each cat stack adds to these.
            Assert.Equal(100f + 2 * 500f + 3 * 50f + 50f + 3 * 100f + 3 * 500f, power.massLimit);
            Assert.Equal((20f + 2 * 10f + 3 * 30f + 10f + 3 * 20f + 3 * 20f) * 100f, power.baseImpulse);
            Assert.Equal(2.5f + 2 * 5f + 3 * 1f + 1f + 3 * 2f + 3 * 5f, power.baseTime);
            // Each special-cat count must match how many of that cat the inventory holds, and
            // Metronome and Flying are counted per stack.
            Assert.Equal(1, power.catCounts.targeterCount);
            Assert.Equal(1, power.catCounts.onKillCount);
            Assert.Equal(2, power.catCounts.fireworkCount);
            Assert.Equal(1, power.catCounts.squidCount);
            Assert.Equal(2, power.catCounts.metronomeCount);

            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            // A body with no cats has no grab power, even when it asks about itself.
            Assert.False(Controller(monster).GetCatPowerInfo(Controller(monster)).canGrab);
        }

        [Fact]
        public void PromptAndInteractability()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            CharacterBody heavy = Body("BigMonsterBody", new Vector3(4f, 1f, 4f));
            Interactor interactor = player.GetComponent<Interactor>();
            // The prompt texts come from the target's controller. The heavier body gets the "too
            // heavy" text instead of the pick-up text.
            Assert.Equal("Pick up child", Controller(monster).GetDisplayName());
            Assert.Equal("Pick up child", Controller(monster).GetContextString(interactor));
            Assert.Equal("Child too heavy", Controller(heavy).GetContextString(interactor));
            Assert.Equal(Interactability.Available, Controller(monster).GetInteractability(interactor));
            // A player's own controller is never offered to itself.
            Assert.Equal(Interactability.Disabled, Controller(player).GetInteractability(interactor));

            // While the player is holding, no other body can be grabbed. The held body cannot be
            // dropped until the 0.6 s wait below has passed.
            Interact(player, monster);
            Assert.Equal(Interactability.Disabled, Controller(heavy).GetInteractability(interactor));
            Assert.Equal(Interactability.Disabled, Controller(monster).GetInteractability(interactor));
            Engine.StepSeconds(0.6f);
            Assert.Equal("Drop child", Controller(monster).GetContextString(interactor));
            Assert.Equal(Interactability.Available, Controller(monster).GetInteractability(interactor));

            // This second player is on the neutral team, so the team rule plays no part. Even with
            // a Heavy Cat it is refused a body someone else holds, and refused again once that
            // body is in flight.
            CharacterBody other = Body("PlayerBody", new Vector3(-4f, 1f, 0f), TeamIndex.Neutral);
            other.inventory.GiveItem(ArmsMain.NameIndexDict["Heavy Cat"]);
            Engine.Step();
            Assert.Equal(Interactability.Disabled, Controller(monster).GetInteractability(other.GetComponent<Interactor>()));

            PressPrimary(player);
            Assert.True(Controller(monster).isBeingThrown);
            Assert.Equal(Interactability.Disabled, Controller(monster).GetInteractability(other.GetComponent<Interactor>()));

            // Without any cat, a player is refused even a body that no one holds.
            CharacterBody catless = Body("PlayerBody", new Vector3(-4f, 1f, -4f), TeamIndex.Neutral);
            Assert.Equal(Interactability.Disabled, Controller(heavy).GetInteractability(catless.GetComponent<Interactor>()));
        }

        [Fact]
        public void GrabHoldsTheBodyBeforeThePlayer()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            // The extra step moves the held body into its hold position before the position
            // asserts.
            Engine.Step();

            Assert.True(Controller(monster).isHeld);
            Assert.Same(Controller(player), Controller(monster).h_controller);
            Assert.True(Controller(player).isHolding);
            Assert.Same(Controller(monster), Controller(player).p_controller);
            // The held body's capsule is turned into a trigger, so it doesn't collide with its
            // holder.
            Assert.True(monster.GetComponent<CapsuleCollider>().isTrigger);
            Assert.Same(ArmsMain.ThrowSkillDef, player.skillLocator.primary.skillDef);
            Vector3 chest = player.transform.position + new Vector3(0f, 0.5f, 0f);
            // The hold point is the chest (player position plus 0.5 up), plus twice the aim, plus
            // 1 up. With the player at (0, 1, 0) aiming along Z, that puts the body at (0, 2.5,
            // 2). Its velocity is zeroed so it stays there.
            Assert.Equal(chest + Vector3.forward * 2f + Vector3.up, monster.transform.position);
            Assert.Equal(Vector3.zero, monster.characterMotor.velocity);

            // The hold follows the aim.
            player.inputBank.aimDirection = Vector3.right;
            // After aiming along X, the same rule gives (2, 2.5, 0).
            Engine.Step();
            Assert.Equal(chest + Vector3.right * 2f + Vector3.up, monster.transform.position);
        }

        [Fact]
        public void BodyTooHeavyIsNotGrabbed()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody heavy = Body("BigMonsterBody", new Vector3(0f, 1f, 4f));
            // Calls OnInteractionBegin directly, skipping the interactability check. The test
            // expects the mass limit to be enforced inside the interaction as well, so the heavy
            // body stays at its spawn point.
            Controller(heavy).OnInteractionBegin(player.GetComponent<Interactor>());
            Engine.Step();
            Assert.False(Controller(heavy).isHeld);
            Assert.False(Controller(player).isHolding);
            Assert.Equal(new Vector3(0f, 1f, 4f), heavy.transform.position);
        }

        [Fact]
        public void DropReleasesOnlyAfterHalfASecond()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            // A second interaction straight after the grab must not release the body, because the
            // hold survives this step.
            Controller(monster).OnInteractionBegin(player.GetComponent<Interactor>());
            Engine.Step();
            Assert.True(Controller(monster).isHeld);

            Engine.StepSeconds(0.5f);
            Vector3 held = monster.transform.position;
            // After half a second an interaction drops the body where it hangs. It also restores
            // the primary skill and makes the collider solid again.
            Interact(player, monster);
            Assert.False(Controller(monster).isHeld);
            Assert.False(Controller(player).isHolding);
            Assert.Equal(held, monster.transform.position);
            Assert.NotSame(ArmsMain.ThrowSkillDef, player.skillLocator.primary.skillDef);
            Assert.False(monster.GetComponent<CapsuleCollider>().isTrigger);

            // Grabbing again works at once, and a second interaction in the same moment is
            // ignored, because the release wait starts over.
            Interact(player, monster);
            Assert.True(Controller(monster).isHeld);
            Assert.True(Controller(player).isHolding);
            Assert.Same(ArmsMain.ThrowSkillDef, player.skillLocator.primary.skillDef);
            Interact(player, monster);
            Assert.True(Controller(monster).isHeld);
        }

        [Fact]
        public void ThrowSkillThrowsAlongTheAim()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            PressPrimary(player);
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(player.gameObject, "Weapon");
            // The throw starts in the press frame. The holder is cleared right away, while the
            // thrown body is marked as in flight.
            Assert.IsType<ThrowSkill>(weapon.state);
            Assert.True(Controller(monster).isBeingThrown);
            Assert.False(Controller(player).isHolding);

            // ThrowSkill lasts longer than 0.08 s but no longer than 0.16 s, then the Weapon
            // machine returns to Idle.
            Engine.StepSeconds(0.08f);
            Assert.IsType<ThrowSkill>(weapon.state);
            Engine.StepSeconds(0.08f);
            Assert.IsType<Idle>(weapon.state);
            Vector3 start = monster.transform.position;
            Engine.StepSeconds(1f);
            // Over one second the body travels about 40 units along the aim. Its height doesn't
            // change, so no gravity pulls on it during the throw.
            Near(40f, monster.transform.position.z - start.z);
            Assert.Equal(start.y, monster.transform.position.y);

            // Counted from the press, the flight lasts between about 2.4 s (0.16 + 1 + 1.24) and
            // 2.6 s. When it ends, the forward speed has fallen to a third of the 40 per second
            // seen earlier.
            Engine.StepSeconds(1.24f);
            Assert.True(Controller(monster).isBeingThrown);
            Engine.StepSeconds(0.2f);
            Assert.False(Controller(monster).isBeingThrown);
            Near(40f / 3f, monster.characterMotor.velocity.z);
        }

        [Fact]
        public void IntegrateSumsAVectorOverItsInterval()
        {
            // A constant vector over [0, 2] integrates to the value times the length: (1, 2, 0) ×
            // 2 = (2, 4, 0).
            Vector3 sum = AnimationVector.Constant(0f, 2f, new Vector3(1f, 2f, 0f)).Integrate(0f, 2f);
            Near(2f, sum.x);
            Near(4f, sum.y);
        }

        [Fact]
        public void ThrowSkill2ThrowsOnRelease()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            // Aimed with the secondary key, which does not run the primary skill.
            var aimed = new ThrowSkill2();
            // The state is pushed into the Weapon machine directly, because the secondary key does
            // not start the primary skill.
            EntityStateMachine.FindByCustomName(player.gameObject, "Weapon").SetNextState(aimed);
            player.inputBank.skill2.PushState(true);
            Engine.StepSeconds(0.5f);
            // Holding secondary for half a second charges the speed to 2000 while the body stays
            // held.
            Assert.Equal(2000f, aimed.projectileBaseSpeed);
            Assert.True(Controller(monster).isHeld);

            player.inputBank.skill2.PushState(false);
            // Releasing secondary throws within two steps and returns the machine to Idle.
            Engine.Step(2);
            Assert.True(Controller(monster).isBeingThrown);
            Assert.IsType<Idle>(EntityStateMachine.FindByCustomName(player.gameObject, "Weapon").state);
        }

        [Fact]
        public void GrabFromAClientReachesTheServerAndBack()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            // With the server off, calling SyncControllers stands in for a message reaching a
            // client. It must still link holder and held and swap the skill, and it must not
            // switch the server back on.
            NetworkServer.active = false;
            ThrowabilityController.SyncControllers(player.gameObject, monster.gameObject, 0, null);
            Assert.False(NetworkServer.active);
            Assert.True(Controller(monster).isHeld);
            Assert.Same(Controller(player), Controller(monster).h_controller);
            Assert.Same(ArmsMain.ThrowSkillDef, player.skillLocator.primary.skillDef);

            // A throw message for a holder that has lost its cats drops the passenger where it is.
            player.inventory.RemoveItem(ArmsMain.NameIndexDict["Suspicious Cat"]);
            // The position before the message lets the test show that the body is released where
            // it hangs, not thrown.
            Vector3 held = monster.transform.position;
            ThrowabilityController.SyncControllers(player.gameObject, monster.gameObject, 2, null);
            Engine.Step(2);
            Assert.False(Controller(monster).isHeld);
            Assert.False(Controller(monster).isBeingThrown);
            Assert.Equal(held, monster.transform.position);

            // The two actions are registered once, not again for each body that spawns.
            int registered = ArmsMain.miniRpc.actions.Count;
            // Spawning another body must leave the RPC action count unchanged.
            Body("MonsterBody", new Vector3(4f, 1f, 4f));
            Assert.Equal(registered, ArmsMain.miniRpc.actions.Count);
        }

        [Fact]
        public void TeammatesAreRefusedWhileGrabTeammatesIsFalse()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody mate = Body("PlayerBody", new Vector3(0f, 1f, 4f), TeamIndex.Player);
            // The teammate is refused both in the prompt and when an interaction is actually
            // attempted, because Host's config sets Grab Teammates to false.
            Assert.Equal(Interactability.Disabled, Controller(mate).GetInteractability(player.GetComponent<Interactor>()));
            Interact(player, mate);
            Assert.False(Controller(mate).isHeld);
        }

        [Fact]
        public void HolderWithoutCatsLosesItsPassenger()
        {
            CharacterBody player = Player("Suspicious Cat");
            CharacterBody monster = Body("MonsterBody", new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            // Removing the only cat ends the hold by the next step, and both sides are cleared.
            player.inventory.RemoveItem(ArmsMain.NameIndexDict["Suspicious Cat"]);
            Engine.Step();
            Assert.False(Controller(player).isHolding);
            Assert.False(Controller(monster).isHeld);
        }
    }
}
