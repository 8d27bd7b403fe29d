/*
 * Replaces some item drops with a command-cube picker on the server. Init loads the cube prefab
 * once, subscribes to droplets landing, and removes the ArmsMain removal lists from the default
 * tier-1 to tier-3 drop tables. When a droplet lands, an item found in ArmsMain.IndexTierDict
 * takes its tier from there, and any other item gets the picker only with probability
 * overrideChance. The tier then selects which ArmsMain option array the cube offers, and the
 * original pickup is suppressed.
 */
using System;
using System.Linq;
using UnityEngine;
using RoR2;
using BepInEx.Configuration;
using R2API;
using UnityEngine.Networking;

namespace Arms.Items
{
    class GachaSelect
    {
        /// <summary>
        /// This is compared against Random.Range(0, 1), so 0.05 sends about 1 in 20 unlisted item
        /// drops to the picker.
        /// </summary>
        public static float overrideChance = 0.05f;
        public static GameObject gachaPrefab; //command artifact

        public static void Init()
        {
            if (gachaPrefab == null)
            {
                gachaPrefab = Resources.Load<GameObject>("prefabs/networkedobjects/CommandCube");
            }
            // Unlike the prefab load, this subscription has no guard, so each Init call adds
            // another handler.
            PickupDropletController.onDropletHitGroundServer += OnDropletHitGroundServer;

            ItemDropAPI.RemoveFromDefaultByTier(ItemTier.Tier1, ArmsMain.Tier1Removal);
            ItemDropAPI.RemoveFromDefaultByTier(ItemTier.Tier2, ArmsMain.Tier2Removal);
            ItemDropAPI.RemoveFromDefaultByTier(ItemTier.Tier3, ArmsMain.Tier3Removal);
        }

        [Server]
        private static void OnDropletHitGroundServer(ref GenericPickupController.CreatePickupInfo createPickupInfo, ref bool shouldSpawn)
        {
            PickupIndex pickupIndex = createPickupInfo.pickupIndex;
            PickupDef pickupDef = PickupCatalog.GetPickupDef(pickupIndex);
            // Passes only item pickups: a defined pickup whose equipment index is None and whose
            // item index is not.
            if (pickupDef != null && (pickupDef.itemIndex != ItemIndex.None || pickupDef.equipmentIndex != EquipmentIndex.None) && pickupDef.equipmentIndex == EquipmentIndex.None)
            {
                ItemTier itemTier;
                if (ArmsMain.IndexTierDict.ContainsKey(pickupIndex.itemIndex))
                {
                    itemTier = ArmsMain.IndexTierDict[pickupIndex.itemIndex];
                }
                else
                { 
                    float chance = UnityEngine.Random.Range(0f, 1f);
                    if (chance < overrideChance)
                    {
                        itemTier = ItemCatalog.GetItemDef(PickupCatalog.GetPickupDef(pickupIndex).itemIndex).tier;
                    } else
                    {
                        return;
                    }
                }
                
                PickupPickerController.Option[] array;
                if (itemTier == ItemTier.Tier1)
                {
                    array = ArmsMain.Tier1Options;
                }
                else if (itemTier == ItemTier.Tier2)
                {
                    array = ArmsMain.Tier2Options;
                }
                else if (itemTier == ItemTier.Tier3)
                {
                    array = ArmsMain.Tier3Options;
                }
                else
                {
                    // Tiers other than 1 to 3 fall through to the normal drop.
                    return;
                }
                GameObject gameObject = GameObject.Instantiate(gachaPrefab, createPickupInfo.position, createPickupInfo.rotation);
                UnityEngine.Debug.Log("lllll");
                gameObject.GetComponent<PickupIndexNetworker>().NetworkpickupIndex = pickupIndex;
                UnityEngine.Debug.Log("lllll");
                gameObject.GetComponent<PickupPickerController>().SetOptionsServer(array);
                UnityEngine.Debug.Log("lllll");
                // The cube gets its pickup index and options before NetworkServer.Spawn replicates
                // it to clients. Setting shouldSpawn to false then stops the original pickup from
                // also appearing.
                NetworkServer.Spawn(gameObject);
                UnityEngine.Debug.Log("lllll");
                shouldSpawn = false;
            }
        }

        private static GameObject CreateItemModel(string model_name, float model_scale)
        {
            // Splitting on an empty separator array splits on whitespace, so "cat model" becomes
            // "catmodel" for the clone's name.
            string str = string.Join("", model_name.Split(new char[0], StringSplitOptions.RemoveEmptyEntries));
            GameObject theModel = Assets.MainAssetBundle.LoadAsset<GameObject>(model_name);
            GameObject result = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/networkedobjects/CommandCube"), str);
            Transform transform = theModel.transform;
            transform.parent = result.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(model_scale, model_scale, model_scale);
            return result;
        }
    }
}
