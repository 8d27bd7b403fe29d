// Stand-in for MiniRpcLib: actions whose messages are written and read back in one process.
// Not the real library.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine.Networking;

namespace MiniRpcLib
{
    public enum Target
    {
        Server,
        Client,
    }

    public static class MiniRpc
    {
        public static MiniRpcInstance CreateInstance(string guid) => new MiniRpcInstance(guid);
    }

    public class MiniRpcInstance
    {
        public readonly string guid;
        // Every action registered, in order; the library numbers them by that order on each machine.
        public readonly List<object> actions = new List<object>();

        public MiniRpcInstance(string guid)
        {
            this.guid = guid;
        }

        public Action.IRpcAction<T> RegisterAction<T>(Target target, Action<NetworkUser, T> handler) where T : MessageBase, new()
        {
            var action = new Action.RpcAction<T>(target, handler);
            actions.Add(action);
            return action;
        }
    }
}

namespace MiniRpcLib.Action
{
    public interface IRpcAction<T>
    {
        void Invoke(T argument, NetworkUser target = null);
    }

    /// <summary>Writes the message, reads it back into a new instance and runs the handler on the target side.</summary>
    internal class RpcAction<T> : IRpcAction<T> where T : MessageBase, new()
    {
        private readonly Target target;
        private readonly System.Action<NetworkUser, T> handler;

        internal RpcAction(Target target, System.Action<NetworkUser, T> handler)
        {
            this.target = target;
            this.handler = handler;
        }

        public void Invoke(T argument, NetworkUser user = null)
        {
            var writer = new NetworkWriter();
            argument.Serialize(writer);
            var received = new T();
            received.Deserialize(new NetworkReader(writer.ToArray()));
            bool wasServer = NetworkServer.active;
            if (target == Target.Server) NetworkServer.active = true;
            try
            {
                handler(user, received);
            }
            finally
            {
                NetworkServer.active = wasServer;
            }
        }
    }
}
