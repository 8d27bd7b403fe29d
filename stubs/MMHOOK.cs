// Stand-in for the On.* hooks that MMHOOK generates: each hooked method runs through its chain
// of hooks, the newest outermost, each given orig. Not the real hook library.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace On.RoR2
{
    public static class BodyCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        private static readonly List<hook_Init> hooks = new List<hook_Init>();
        public static event hook_Init Init { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(orig_Init orig)
        {
            foreach (hook_Init hook in hooks.ToArray())
            {
                orig_Init inner = orig;
                orig = () => hook(inner);
            }
            orig();
        }
    }

    public static class PickupCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        private static readonly List<hook_Init> hooks = new List<hook_Init>();
        public static event hook_Init Init { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(orig_Init orig)
        {
            foreach (hook_Init hook in hooks.ToArray())
            {
                orig_Init inner = orig;
                orig = () => hook(inner);
            }
            orig();
        }
    }

    public static class MapZone
    {
        public delegate void orig_TryZoneStart(global::RoR2.MapZone self, Collider other);
        public delegate void hook_TryZoneStart(orig_TryZoneStart orig, global::RoR2.MapZone self, Collider other);
        private static readonly List<hook_TryZoneStart> hooks = new List<hook_TryZoneStart>();
        public static event hook_TryZoneStart TryZoneStart { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(orig_TryZoneStart orig, global::RoR2.MapZone self, Collider other)
        {
            foreach (hook_TryZoneStart hook in hooks.ToArray())
            {
                orig_TryZoneStart inner = orig;
                orig = (s, o) => hook(inner, s, o);
            }
            orig(self, other);
        }
    }
}

namespace On.RoR2.Networking
{
    public static class GameNetworkManager
    {
        public delegate void orig_OnClientConnect(global::RoR2.Networking.GameNetworkManager self, NetworkConnection conn);
        public delegate void hook_OnClientConnect(orig_OnClientConnect orig, global::RoR2.Networking.GameNetworkManager self, NetworkConnection conn);
        private static readonly List<hook_OnClientConnect> hooks = new List<hook_OnClientConnect>();
        public static event hook_OnClientConnect OnClientConnect { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(orig_OnClientConnect orig, global::RoR2.Networking.GameNetworkManager self, NetworkConnection conn)
        {
            foreach (hook_OnClientConnect hook in hooks.ToArray())
            {
                orig_OnClientConnect inner = orig;
                orig = (s, c) => hook(inner, s, c);
            }
            orig(self, conn);
        }
    }
}
