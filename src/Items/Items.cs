/*
 * Empty class whose only member is a parameterless constructor.
 */
using UnityEngine;
using BepInEx.Configuration;

namespace Arms.Items
{
    class Items
    {
        public Items()
        {
        }
    }
}
