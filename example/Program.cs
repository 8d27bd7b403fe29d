// Plays the host's part: loads the plugin as BepInEx does, runs the game's catalog inits, starts a
// run with a player and a monster, then has the player grab the monster and throw it.
using System;
using System.IO;
using System.Linq;
using Arms;
using Arms.Items;
using BepInEx;
using BepInEx.Bootstrap;
using RoR2;
using UnityEngine;

// Loading first means any item the plugin registers through ItemAPI is already in ItemCatalog when
// PickupCatalog.Init below counts items, and any hook it adds to these Init events runs.
BaseUnityPlugin plugin = Chainloader.LoadPlugin(typeof(ArmsMain).Assembly);
BodyCatalog.Init();
PickupCatalog.Init();
// StartRun must follow the inits, because Run's Awake builds the tier drop lists from ItemCatalog
// and PickupCatalog.
GameContent.StartRun();

Console.WriteLine("Loaded " + plugin.GetType().Name + "; config file " + plugin.Config.ConfigFilePath + ":");
Console.WriteLine(File.ReadAllText(plugin.Config.ConfigFilePath).TrimEnd());
Console.WriteLine("Items:");
foreach (ItemBase item in ArmsMain.Items)
{
    Console.WriteLine("  " + item.ItemName + " (" + item.Tier + ", " + item.ItemType + ")");
}
Console.WriteLine("Throw skill: " + Language.GetString(ArmsMain.ThrowSkillDef.skillNameToken) + " on " + ArmsMain.ThrowSkillDef.activationStateMachineName
    + ", state " + ArmsMain.ThrowSkillDef.activationState.stateType.Name);

CharacterBody player = GameContent.Spawn("PlayerBody", new Vector3(0f, 1f, 0f), TeamIndex.Player, true);
CharacterBody monster = GameContent.Spawn("MonsterBody", new Vector3(0f, 1f, 5f), TeamIndex.Monster);
player.inventory.GiveItem(ArmsMain.NameIndexDict["Suspicious Cat"]);
Engine.Step();

Interactor interactor = player.GetComponent<Interactor>();
ThrowabilityController target = monster.GetComponent<ThrowabilityController>();
Console.WriteLine("Prompt: " + target.GetDisplayName() + " / " + target.GetContextString(interactor));

// The grab happens only if the monster's IInteractable reports Available; otherwise this call does
// nothing.
interactor.AttemptInteraction(monster.gameObject);
Engine.Step();
Console.WriteLine("Held at " + monster.transform.position + " (player at " + player.transform.position + ", aim " + player.inputBank.aimDirection + ")");

// The key is held for one fixed step and then released. InputBankTest pushes it into skill1, and
// the body executes its primary while skill1 is down. A state that waits for release, as
// AimThrowableBase does, then fires on the next step.
player.inputBank.primaryKeyHeld = true;
Engine.Step();
player.inputBank.primaryKeyHeld = false;
Engine.Step();
// Taken after the release step, so the one-second distance covers the flight only.
Vector3 start = monster.transform.position;
Engine.StepSeconds(1f);
Console.WriteLine("Thrown: flew " + Vector3.Distance(start, monster.transform.position).ToString("F1") + " units in one second, to " + monster.transform.position);
