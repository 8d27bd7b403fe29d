/*
 * Network message carrying three GameObject references and one integer. Serialize and Deserialize
 * must handle the fields in the same order, h, p, i, t. The reader has no field tags, so a
 * mismatch shifts every later value.
 */
using Arms;
using UnityEngine;
using UnityEngine.Networking;

namespace Arms
{
    public class ArmInteraction : MessageBase
    {
        public GameObject h;
        public GameObject p;
        public int i;
        public GameObject t;

        /// <summary>
        /// Needed so a receiver can build an empty instance before Deserialize fills it.
        /// </summary>
        public ArmInteraction()
        {
        }

        public ArmInteraction(GameObject nh, GameObject np, int ni, GameObject nt)
        {
            this.h = nh;
            this.p = np;
            this.i = ni;
            this.t = nt;
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(this.h);
            writer.Write(this.p);
            writer.Write(this.i);
            writer.Write(this.t);
        }

        public override void Deserialize(NetworkReader reader)
        {
            this.h = reader.ReadGameObject();
            this.p = reader.ReadGameObject();
            this.i = reader.ReadInt32();
            this.t = reader.ReadGameObject();
        }

    }
}
