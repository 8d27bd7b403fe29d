// Stand-in for Unity's networking layer (UnityEngine.Networking): one process in which the
// server is also the client. Not the real network.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Nothing in this stub reads this attribute, so a marked method runs even when
    /// NetworkServer.active is false; in Unity the networking weaver makes such a method warn and
    /// return early when the server is not active.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute
    {
    }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public uint Value;

        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public static NetworkInstanceId Invalid => new NetworkInstanceId(uint.MaxValue);
        public bool Equals(NetworkInstanceId other) => Value == other.Value;
        public override bool Equals(object o) => o is NetworkInstanceId id && Equals(id);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public virtual int GetNetworkChannel() => 0;
    }

    public class NetworkConnection
    {
        public bool isReady;
    }

    public static class NetworkServer
    {
        private static uint nextId = 1;
        internal static readonly Dictionary<NetworkInstanceId, GameObject> spawned = new Dictionary<NetworkInstanceId, GameObject>();

        /// <summary>Whether this process runs as the server; the host sets it.</summary>
        public static bool active { get; set; }

        /// <summary>
        /// Spawn neither checks NetworkServer.active nor sends anything to clients; it only numbers
        /// the object and records it for lookup.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.netId = new NetworkInstanceId(nextId++);
            spawned[identity.netId] = obj;
        }
    }

    public static class ClientScene
    {
        public static GameObject FindLocalObject(NetworkInstanceId netId) =>
            NetworkServer.spawned.TryGetValue(netId, out GameObject obj) && obj ? obj : null;

        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            return true;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    /// <summary>Writes ints, and GameObjects as their netId, into a byte buffer.</summary>
    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(int value) => writer.Write(value);

        public void Write(GameObject value)
        {
            NetworkIdentity identity = value ? value.GetComponent<NetworkIdentity>() : null;
            writer.Write(identity ? identity.netId.Value : 0u);
        }

        public byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public int ReadInt32() => reader.ReadInt32();

        public GameObject ReadGameObject()
        {
            uint id = reader.ReadUInt32();
            return id == 0 ? null : ClientScene.FindLocalObject(new NetworkInstanceId(id));
        }
    }
}
