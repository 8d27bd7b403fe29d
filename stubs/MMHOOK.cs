// Stand-in for the On.* hooks that MMHOOK generates: each hooked method runs through its chain
// of hooks, the newest outermost, each given orig. Not the real hook library.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace On.RoR2
{
    /// <summary>
    /// Hooks run only where the stub's own Init, TryZoneStart or OnClientConnect goes through Run;
    /// MonoMod's hooks detour the method itself, so every call is hooked.
    /// </summary>
    internal static class HookChain
    {
        /// <summary>Wraps orig in each hook in turn, so the newest hook is outermost.</summary>
        internal static TOrig Wrap<TOrig, THook>(List<THook> hooks, TOrig orig, Func<THook, TOrig, TOrig> wrap)
        {
            foreach (THook hook in hooks.ToArray())
            {
                orig = wrap(hook, orig);
            }
            return orig;
        }
    }

    public static class BodyCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        private static readonly List<hook_Init> hooks = new List<hook_Init>();
        public static event hook_Init Init { add => hooks.Add(value); remove => hooks.Remove(value); }

        internal static void Run(orig_Init orig)
        {
            HookChain.Wrap(hooks, orig, (hook, inner) => () => hook(inner))();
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
            HookChain.Wrap(hooks, orig, (hook, inner) => () => hook(inner))();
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
            HookChain.Wrap(hooks, orig, (hook, inner) => (s, o) => hook(inner, s, o))(self, other);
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
            HookChain.Wrap(hooks, orig, (hook, inner) => (s, c) => hook(inner, s, c))(self, conn);
        }
    }
}
