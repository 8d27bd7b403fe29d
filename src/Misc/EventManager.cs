/*
 * Events act at a target object's position on behalf of a spawning character. BaseEvent holds the
 * spawner, and each subclass implements Spawn: a logging test event, a fake kill that runs on-kill
 * handling, a firework launcher, and a squid turret summon. TimedEvent wraps one event in a
 * countdown that the caller advances with Propogate and then checks with AttemptSpawn.
 */
using System;
using UnityEngine;
using RoR2;
using Arms;

namespace Arms.Misc
{
    // base class for all events that can be triggered
    // when throwing objects or on other occations
    public abstract class BaseEvent
    {
        public GameObject spawner;
        public abstract void Spawn(GameObject spawnObject);

        protected BaseEvent(GameObject n_spawner)
        {
            this.spawner = n_spawner;
        }
    }

    // useful for keeping track of the number of events being activated and the time between each of them
    public class TimedEvent
    {
        private BaseEvent Event;
        private float timerDuration;
        private float timer; //counts down to 0 in fixed update. when <=0, we have a spawn; reset this counter
        public TimedEvent(BaseEvent newEvent, float time)
        {
            Event = newEvent;
            timerDuration = time;
            timer = time * 0.2f; //force quick activation of first effect
        }

        /// <summary>
        /// Only counts down. Nothing fires until AttemptSpawn is called, so callers advance the
        /// timer and then attempt each step.
        /// </summary>
        public void Propogate(float delta_time)
        {
            timer -= delta_time;
        }

        public void AttemptSpawn(GameObject spawnObject)
        {
            // Fires at most once per call and resets to the full duration, discarding any
            // overshoot. With time 2, the first spawn comes after 0.4 seconds of propagation and
            // then every 2 seconds, and a duration of 0 fires on every call.
            if (timer <= 0)
            {
                timer = timerDuration;
                Event.Spawn(spawnObject);
            }
        }
    }

    //empty event testing
    public class EmptyEvent: BaseEvent
    {
        public EmptyEvent(GameObject spawner) : base(spawner)
        {
        }

        override public void Spawn(GameObject spawnObject)
        {
            UnityEngine.Debug.Log("Empty Event Spawned by " + this.spawner + " on " + spawnObject);
        }
    }

    public class OnKillEvent: BaseEvent
    {
        public OnKillEvent(GameObject spawner): base(spawner)
        {
        }

        override public void Spawn(GameObject spawnObject)
        {
            UnityEngine.Debug.Log("OnKillEffect Event Spawned by " + this.spawner + " on " + spawnObject);

            // trigger onkill effect
            bool crit = Util.CheckRoll(spawner.GetComponent<CharacterBody>().crit, spawner.GetComponent<CharacterBody>().master);
            // Crit is rolled from the spawner body's crit chance, with its master passed for luck.
            // The damage is zero with a 0.5 proc coefficient.
            float procCoefficient = 0.5f;
            DamageInfo damageInfo = new DamageInfo
            {
                attacker = spawner,
                inflictor = spawner,
                damage = 0f,
                damageColorIndex = DamageColorIndex.Default,
                damageType = DamageType.Generic,
                crit = crit,
                dotIndex = DotController.DotIndex.None,
                force = Vector3.zero,
                position = spawnObject.transform.position,
                procChainMask = default(ProcChainMask),
                procCoefficient = procCoefficient
            };
            // The report uses the victim's current combined health and goes straight to death
            // handling with no TakeDamage call, so spawnObject takes no harm. The spawner must
            // carry a CharacterBody and spawnObject a HealthComponent for these lookups.
            DamageReport damageReport = new DamageReport(damageInfo, spawnObject.GetComponent<HealthComponent>(), 0f, spawnObject.GetComponent<HealthComponent>().combinedHealth);
            //triggers onkill effect but is too powerful
            GlobalEventManager.instance.OnCharacterDeath(damageReport);
        }
    }

    public class FireworkEvent : BaseEvent
    {
        private int count;
        public FireworkEvent(int n_count, GameObject spawner) : base(spawner)
        {
            count = n_count;
            
        }

        override public void Spawn(GameObject spawnObject)
        {

            UnityEngine.Debug.Log("Firework Event Spawned by " + this.spawner + " on " + spawnObject);

            CharacterBody attackerBody = this.spawner.GetComponent<CharacterBody>();
            Vector3 position = spawnObject.transform.position + Vector3.up * 1f;
            // Count 1 gives 8 fireworks and count 3 gives 16.
            int fireworkMultiplier = 4 + count * 4;
            // The launcher sits one unit above spawnObject, belongs to the spawner, and uses one
            // crit roll for its whole volley.
            GameObject launcherGameobject = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/FireworkLauncher"), position, Quaternion.identity);
            FireworkLauncher fireworkLauncher = launcherGameobject.GetComponent<FireworkLauncher>();
            fireworkLauncher.owner = this.spawner;
            fireworkLauncher.crit = Util.CheckRoll(attackerBody.crit, attackerBody.master);
            fireworkLauncher.remaining = fireworkMultiplier;
        }
    }

    public class SquidEvent : BaseEvent
    {
        private int count;
        public SquidEvent(int n_count, GameObject spawner) : base(spawner)
        {
            count = n_count;
        }

        override public void Spawn(GameObject spawnObject)
        {

            UnityEngine.Debug.Log("Squid Event Spawned by " + this.spawner + " on " + spawnObject);

            SpawnCard squidSpawnCard = Resources.Load<CharacterSpawnCard>("SpawnCards/CharacterSpawnCards/cscSquidTurret");
            // Lets the director pick a spot 5 to 35 units from spawnObject.
            DirectorPlacementRule placementRule = new DirectorPlacementRule
            {
                placementMode = DirectorPlacementRule.PlacementMode.Approximate,
                minDistance = 5f,
                maxDistance = 35f,
                position = spawnObject.transform.position
            };
            DirectorSpawnRequest directorSpawnRequest = new DirectorSpawnRequest(squidSpawnCard, placementRule, RoR2Application.rng);
            directorSpawnRequest.teamIndexOverride = TeamIndex.Player;
            directorSpawnRequest.summonerBodyObject = this.spawner;
            // The callback is attached before TrySpawnObject, so it runs on the server for the
            // turret that spawns.
            directorSpawnRequest.onSpawnedServer = (directorSpawnRequest.onSpawnedServer + BuffSpawnedSquid);
            void BuffSpawnedSquid(SpawnCard.SpawnResult result)
            {
                CharacterMaster master = result.spawnedInstance.GetComponent<CharacterMaster>();
                // The local function reads this.count, so count 2 gives 20 BoostAttackSpeed
                // alongside a fixed 30 HealthDecay.
                master.inventory.GiveItem(ItemIndex.HealthDecay, 30);
                master.inventory.GiveItem(ItemIndex.BoostAttackSpeed, 10 * this.count);
            }
            DirectorCore.instance.TrySpawnObject(directorSpawnRequest);
        }
    }
}
