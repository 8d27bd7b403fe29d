using System;
using System.Collections.Generic;
using System.IO;
using Arms;
using BepInEx;
using BepInEx.Bootstrap;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Arms.Tests
{
    /// <summary>
    /// The host, loaded once per test run as the game does: a config file where the user wrote
    /// Grab Teammates = false, the plugin, the catalog inits and a run.
    /// </summary>
    public static class Host
    {
        public static readonly BaseUnityPlugin Plugin;
        public static readonly string ConfigFile;

        static Host()
        {
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "arms-tests-" + Guid.NewGuid().ToString("N"));
            ConfigFile = Path.Combine(Paths.ConfigPath, "com.meow.Arms.cfg");
            Directory.CreateDirectory(Paths.ConfigPath);
            File.WriteAllText(ConfigFile, "[Optional Settings]\nGrab Teammates = false\n");
            Plugin = Chainloader.LoadPlugin(typeof(ArmsMain).Assembly);
            BodyCatalog.Init();
            PickupCatalog.Init();
            GameContent.StartRun();
        }
    }

    /// <summary>Each test starts from the loaded host and leaves no object of its own behind.</summary>
    public abstract class HostTest : IDisposable
    {
        private readonly HashSet<GameObject> before;

        protected HostTest()
        {
            _ = Host.Plugin;
            NetworkServer.active = true;
            before = new HashSet<GameObject>(UnityEngine.Object.FindObjectsOfType<GameObject>());
        }

        public virtual void Dispose()
        {
            foreach (GameObject obj in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                if (!before.Contains(obj) && !obj.transform.parent) UnityEngine.Object.Destroy(obj);
            }
            NetworkServer.active = true;
        }

        /// <summary>The player at (0, 1, 0), aiming along Z, holding the named cats, after its first frame.</summary>
        protected static CharacterBody Player(params string[] cats)
        {
            CharacterBody player = GameContent.Spawn("PlayerBody", new Vector3(0f, 1f, 0f), TeamIndex.Player, true);
            foreach (string cat in cats)
            {
                player.inventory.GiveItem(ArmsMain.NameIndexDict[cat]);
            }
            Engine.Step();
            return player;
        }

        protected static CharacterBody Body(string name, Vector3 position, TeamIndex team = TeamIndex.Monster)
        {
            CharacterBody body = GameContent.Spawn(name, position, team);
            Engine.Step();
            return body;
        }

        protected static ThrowabilityController Controller(Component body) => body.GetComponent<ThrowabilityController>();

        protected static void Interact(CharacterBody player, CharacterBody target)
        {
            player.GetComponent<Interactor>().AttemptInteraction(target.gameObject);
            Engine.Step();
        }

        /// <summary>Presses and releases primary; the throw starts in the frame of the press.</summary>
        protected static void PressPrimary(CharacterBody player)
        {
            player.inputBank.primaryKeyHeld = true;
            Engine.Step();
            player.inputBank.primaryKeyHeld = false;
        }

        /// <summary>A monster grabbed by the player, then thrown along the aim.</summary>
        protected static CharacterBody Thrown(CharacterBody player, string name = "MonsterBody")
        {
            CharacterBody monster = Body(name, new Vector3(0f, 1f, 4f));
            Interact(player, monster);
            PressPrimary(player);
            return monster;
        }

        protected static GameObject Wall(Vector3 position, Vector3 size)
        {
            GameObject wall = new GameObject("Wall") { layer = LayerIndex.world.intVal };
            wall.transform.position = position;
            wall.AddComponent<BoxCollider>().size = size;
            return wall;
        }

        protected static void Near(float expected, float actual, float tolerance = 0.05f) =>
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }
}
