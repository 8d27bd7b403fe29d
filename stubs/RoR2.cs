// Stand-in for the game's own code (RoR2, RoR2.Skills, RoR2.Networking) and its content: bodies,
// masters, items, pickups, skills, damage and the director, each doing its plain work. Not the
// real game.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using R2API;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster,
    }

    public struct TeamMask
    {
        public int a;
        public static TeamMask all => new TeamMask { a = 7 };
        public void RemoveTeam(TeamIndex team) => a &= ~(1 << (int)team);
        public bool HasTeam(TeamIndex team) => team >= 0 && (a & (1 << (int)team)) != 0;
    }

    public enum ItemIndex
    {
        None = -1,
        Syringe,
        Bear,
        Feather,
        Behemoth,
        LunarDagger,
        Knurl,
        HealthDecay,
        BoostAttackSpeed,
        Count,
    }

    public enum EquipmentIndex
    {
        None = -1,
        CommandMissile,
        Count,
    }

    public enum ItemTier
    {
        Tier1,
        Tier2,
        Tier3,
        Lunar,
        Boss,
        NoTier,
    }

    public enum ItemTag
    {
        Any,
        Damage,
        Utility,
        AIBlacklist,
    }

    public class ItemDef
    {
        public ItemIndex itemIndex;
        public string name;
        public ItemTier tier;
        public string nameToken;
        public string pickupToken;
        public string descriptionToken;
        public string loreToken;
        public string pickupModelPath;
        public string pickupIconPath;
        public ItemTag[] tags = new ItemTag[0];
    }

    public static class ItemCatalog
    {
        private static readonly ItemTier[] vanillaTiers =
            { ItemTier.Tier1, ItemTier.Tier1, ItemTier.Tier2, ItemTier.Tier3, ItemTier.Lunar, ItemTier.Boss, ItemTier.NoTier, ItemTier.NoTier };
        private static readonly List<ItemDef> itemDefs = Enumerable.Range(0, (int)ItemIndex.Count)
            .Select(i => new ItemDef { itemIndex = (ItemIndex)i, name = ((ItemIndex)i).ToString(), tier = vanillaTiers[i] }).ToList();

        public static int itemCount => itemDefs.Count;

        public static ItemDef GetItemDef(ItemIndex index) => index >= 0 && (int)index < itemDefs.Count ? itemDefs[(int)index] : null;

        internal static ItemIndex Register(ItemDef def)
        {
            def.itemIndex = (ItemIndex)itemDefs.Count;
            itemDefs.Add(def);
            return def.itemIndex;
        }
    }

    public struct PickupIndex : IEquatable<PickupIndex>
    {
        public readonly int value;
        public static readonly PickupIndex none = new PickupIndex(-1);

        public PickupIndex(int value)
        {
            this.value = value;
        }

        public ItemIndex itemIndex => PickupCatalog.GetPickupDef(this)?.itemIndex ?? ItemIndex.None;
        public EquipmentIndex equipmentIndex => PickupCatalog.GetPickupDef(this)?.equipmentIndex ?? EquipmentIndex.None;
        public bool Equals(PickupIndex other) => value == other.value;
        public override bool Equals(object o) => o is PickupIndex p && Equals(p);
        public override int GetHashCode() => value;
        public static bool operator ==(PickupIndex a, PickupIndex b) => a.value == b.value;
        public static bool operator !=(PickupIndex a, PickupIndex b) => a.value != b.value;
    }

    public class PickupDef
    {
        public PickupIndex pickupIndex;
        public ItemIndex itemIndex = ItemIndex.None;
        public EquipmentIndex equipmentIndex = EquipmentIndex.None;
    }

    public static class PickupCatalog
    {
        private static List<PickupDef> pickupDefs = new List<PickupDef>();

        /// <summary>Builds a pickup for every item and equipment, through the hooks.</summary>
        public static void Init() => On.RoR2.PickupCatalog.Run(() =>
        {
            pickupDefs = Enumerable.Range(0, ItemCatalog.itemCount).Select(i => new PickupDef { itemIndex = (ItemIndex)i })
                .Concat(Enumerable.Range(0, (int)EquipmentIndex.Count).Select(e => new PickupDef { equipmentIndex = (EquipmentIndex)e })).ToList();
            for (int i = 0; i < pickupDefs.Count; i++) pickupDefs[i].pickupIndex = new PickupIndex(i);
        });

        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) =>
            pickupDefs.FirstOrDefault(d => d.itemIndex == itemIndex && itemIndex != ItemIndex.None)?.pickupIndex ?? PickupIndex.none;
        public static PickupIndex FindPickupIndex(EquipmentIndex equipmentIndex) =>
            pickupDefs.FirstOrDefault(d => d.equipmentIndex == equipmentIndex && equipmentIndex != EquipmentIndex.None)?.pickupIndex ?? PickupIndex.none;
        public static PickupDef GetPickupDef(PickupIndex pickupIndex) =>
            pickupIndex.value >= 0 && pickupIndex.value < pickupDefs.Count ? pickupDefs[pickupIndex.value] : null;
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = new GameObject[0];
        public static IEnumerable<GameObject> allBodyPrefabs => bodyPrefabs;

        /// <summary>Takes the game's body prefabs into the catalog, through the hooks.</summary>
        public static void Init() => On.RoR2.BodyCatalog.Run(() => bodyPrefabs = GameContent.bodyPrefabs.ToArray());

        public static GameObject FindBodyPrefab(string name) => bodyPrefabs.FirstOrDefault(b => b.name == name);
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
    }

    public struct QosChannelIndex
    {
        public int intVal;
        public static readonly QosChannelIndex defaultReliable = new QosChannelIndex { intVal = 0 };
    }

    public static class InstanceTracker
    {
        private static class Of<T>
        {
            internal static readonly List<T> list = new List<T>();
        }

        public static void Add<T>(T instance) => Of<T>.list.Add(instance);
        public static void Remove<T>(T instance) => Of<T>.list.Remove(instance);
    }

    public static class Util
    {
        /// <summary>
        /// effectOriginMaster is ignored; the game uses that master's luck to reroll.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null) =>
            percentChance > 0f && UnityEngine.Random.Range(0f, 100f) < percentChance;
    }

    public class Xoroshiro128Plus
    {
        private ulong s0, s1;

        public Xoroshiro128Plus(ulong seed)
        {
            s0 = SplitMix(ref seed);
            s1 = SplitMix(ref seed);
        }

        private static ulong SplitMix(ref ulong x)
        {
            ulong z = x += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        public ulong nextUlong
        {
            get
            {
                ulong a = s0, b = s1, result = a + b;
                b ^= a;
                s0 = (a << 24 | a >> 40) ^ b ^ (b << 16);
                s1 = b << 37 | b >> 27;
                return result;
            }
        }

        public float nextNormalizedFloat => (nextUlong >> 40) / (float)(1UL << 24);
        public float RangeFloat(float min, float max) => min + (max - min) * nextNormalizedFloat;
    }

    public static class RoR2Application
    {
        public static Xoroshiro128Plus rng = new Xoroshiro128Plus((ulong)DateTime.Now.Ticks);
    }

    public class Run : MonoBehaviour
    {
        public static Run instance { get; private set; }
        public List<PickupIndex> availableTier1DropList;
        public List<PickupIndex> availableTier2DropList;
        public List<PickupIndex> availableTier3DropList;

        private void Awake()
        {
            instance = this;
            availableTier1DropList = DropList(ItemTier.Tier1);
            availableTier2DropList = DropList(ItemTier.Tier2);
            availableTier3DropList = DropList(ItemTier.Tier3);
        }

        private static List<PickupIndex> DropList(ItemTier tier) => Enumerable.Range(0, ItemCatalog.itemCount)
            .Where(i => ItemCatalog.GetItemDef((ItemIndex)i).tier == tier && !ItemDropAPI.removed.Contains((ItemIndex)i))
            .Select(i => PickupCatalog.FindPickupIndex((ItemIndex)i)).ToList();

        private void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }

    public class NetworkUser : MonoBehaviour
    {
        private static readonly List<NetworkUser> instances = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = instances.AsReadOnly();
        public CharacterMaster master;

        private void OnEnable() => instances.Add(this);
        private void OnDisable() => instances.Remove(this);
        public CharacterBody GetCurrentBody() => master ? master.GetBody() : null;
    }

    public class CharacterMaster : MonoBehaviour
    {
        private CharacterBody body;
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        public Inventory inventory => GetComponent<Inventory>();

        public CharacterBody GetBody() => body;

        /// <summary>Creates this master's body at the position, on its team, with a netId.</summary>
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            GameObject obj = Instantiate(bodyPrefab, position, rotation);
            body = obj.GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            NetworkServer.Spawn(obj);
            CharacterModel model = body.GetComponentInChildren<CharacterModel>();
            if (model) model.UpdateItemDisplays(inventory);
            return body;
        }
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> counts = new Dictionary<ItemIndex, int>();

        public int GetItemCount(ItemIndex itemIndex) => counts.TryGetValue(itemIndex, out int n) ? n : 0;

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            counts[itemIndex] = GetItemCount(itemIndex) + count;
            Changed();
        }

        public void RemoveItem(ItemIndex itemIndex, int count = 1)
        {
            counts[itemIndex] = Math.Max(0, GetItemCount(itemIndex) - count);
            Changed();
        }

        private void Changed()
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            CharacterBody body = master ? master.GetBody() : null;
            CharacterModel model = body ? body.GetComponentInChildren<CharacterModel>() : null;
            if (model) model.UpdateItemDisplays(this);
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        public float damage;
        public float crit;
        public CharacterMaster master { get; internal set; }
        public Inventory inventory => master ? master.inventory : null;
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();

        /// <summary>Executes the primary skill while its key is held.</summary>
        private void FixedUpdate()
        {
            // Here the body executes the primary itself; in the game, the body's main state
            // (GenericCharacterMain) reads skill1 and calls ExecuteIfReady.
            if (inputBank && inputBank.skill1.down && skillLocator && skillLocator.primary) skillLocator.primary.ExecuteIfReady();
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health = 100f;
        public bool alive => health > 0f;
        /// <summary>
        /// Health alone here; the game's combinedHealth also counts shield and barrier.
        /// </summary>
        public float combinedHealth => health;
        public CharacterBody body => GetComponent<CharacterBody>();

        public void TakeDamage(DamageInfo damageInfo)
        {
            // Only subtracts, doubling the damage on a crit; there is no armor and no death is
            // reported. The game's TakeDamage also applies armor and reports deaths through
            // GlobalEventManager.OnCharacterDeath.
            health -= damageInfo.crit ? damageInfo.damage * 2f : damageInfo.damage;
        }
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public Vector3 rootMotion;
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();

        private void FixedUpdate()
        {
            // No gravity and no collision: the body moves by velocity times the step plus
            // rootMotion. The game's motor adds gravity while airborne and moves through the
            // kinematic motor.
            transform.position += velocity * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
        }
    }

    public class RigidbodyMotor : MonoBehaviour
    {
        public Rigidbody rigid;

        private void FixedUpdate()
        {
            rigid.position += rigid.velocity * Time.fixedDeltaTime;
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            private bool wasDown;
            public bool down;
            public bool justPressed => down && !wasDown;

            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public ButtonState skill1;
        public ButtonState skill2;
        public Vector3 aimDirection = Vector3.forward;
        /// <summary>The player's primary key, pushed into skill1 each fixed step.</summary>
        public bool primaryKeyHeld;

        private void FixedUpdate()
        {
            skill1.PushState(primaryKeyHeld);
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority
        {
            Default,
            Loadout,
            Upgrade,
            Network,
            Replacement,
            Contextual,
        }

        private readonly List<KeyValuePair<SkillOverridePriority, SkillDef>> overrides = new List<KeyValuePair<SkillOverridePriority, SkillDef>>();
        public SkillDef baseSkill;

        /// <summary>The override of highest priority, else the base skill.</summary>
        public SkillDef skillDef => overrides.Count > 0 ? overrides.OrderByDescending(o => o.Key).First().Value : baseSkill;

        /// <summary>
        /// source is ignored here and in UnsetSkillOverride, so overrides match on priority and
        /// skill alone; the game also matches the source.
        /// </summary>
        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority) =>
            overrides.Add(new KeyValuePair<SkillOverridePriority, SkillDef>(priority, skillDef));

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority) =>
            overrides.Remove(new KeyValuePair<SkillOverridePriority, SkillDef>(priority, skillDef));

        /// <summary>Puts the skill's activation state on its state machine, if the current state lets it.</summary>
        public bool ExecuteIfReady()
        {
            // No stock, cooldown or other readiness check; the game's ExecuteIfReady returns false
            // when the skill cannot execute.
            SkillDef def = skillDef;
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName);
            EntityState state = EntityState.Instantiate(def.activationState);
            if (state is BaseSkillState skillState) skillState.activatorSkillSlot = this;
            return machine.SetInterruptState(state, def.interruptPriority);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        private EntityState nextState;
        public string customName;
        public SerializableEntityStateType mainStateType;
        public EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        public void SetNextState(EntityState newState) => nextState = newState;
        public void SetNextStateToMain() => SetNextState(EntityState.Instantiate(mainStateType));

        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if (state != null && state.GetMinimumInterruptPriority() > priority) return false;
            SetNextState(newState);
            return true;
        }

        private void Start()
        {
            if (state == null && nextState == null) SetNextStateToMain();
        }

        private void FixedUpdate()
        {
            if (nextState != null)
            {
                state?.OnExit();
                state = nextState;
                nextState = null;
                state.outer = this;
                state.OnEnter();
            }
            state?.FixedUpdate();
        }

        private void Update()
        {
            state?.Update();
        }
    }

    public enum Interactability
    {
        Disabled,
        ConditionsNotMet,
        Available,
    }

    public interface IInteractable
    {
        string GetContextString(Interactor activator);
        Interactability GetInteractability(Interactor activator);
        void OnInteractionBegin(Interactor activator);
        bool ShouldIgnoreSpherecastForInteractibility(Interactor activator);
        bool ShouldShowOnScanner();
    }

    public interface IDisplayNameProvider
    {
        string GetDisplayName();
    }

    public class Interactor : MonoBehaviour
    {
        /// <summary>Interacts with the object's entity when it says it is available.</summary>
        public void AttemptInteraction(GameObject interactableObject)
        {
            EntityLocator locator = interactableObject.GetComponent<EntityLocator>();
            IInteractable interactable = (locator ? locator.entity : interactableObject).GetComponent<IInteractable>();
            if (interactable != null && interactable.GetInteractability(this) == Interactability.Available)
            {
                interactable.OnInteractionBegin(this);
            }
        }
    }

    public class EntityLocator : MonoBehaviour
    {
        public GameObject entity;
    }

    public class Highlight : MonoBehaviour
    {
        public enum HighlightColor
        {
            interactive,
            teleporter,
            pickup,
            unavailable,
        }

        public HighlightColor highlightColor;
        public bool isOn;
        public float strength;
        public Renderer targetRenderer;
    }

    public class GenericDisplayNameProvider : MonoBehaviour, IDisplayNameProvider
    {
        public string displayToken;
        public string GetDisplayName() => Language.GetString(displayToken);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        public Transform[] children;

        public Transform FindChild(string childName) => children.FirstOrDefault(c => c && c.name == childName);
    }

    public enum ItemDisplayRuleType
    {
        ParentedPrefab,
        LimbMask,
    }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
    }

    public class ItemDisplay : MonoBehaviour
    {
        public CharacterModel.RendererInfo[] rendererInfos;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        private readonly Dictionary<ItemIndex, List<GameObject>> displays = new Dictionary<ItemIndex, List<GameObject>>();

        /// <summary>Shows each held item's display rules on the named children, and drops those no longer held.</summary>
        internal void UpdateItemDisplays(Inventory inventory)
        {
            ChildLocator children = GetComponent<ChildLocator>();
            foreach (var pair in ItemAPI.displayRules)
            {
                bool held = inventory.GetItemCount(pair.Key) > 0;
                if (held && !displays.ContainsKey(pair.Key))
                {
                    // LimbMask rules are skipped here; the game applies them by hiding the named
                    // limbs.
                    displays[pair.Key] = pair.Value.DefaultRules.Where(r => r.ruleType == ItemDisplayRuleType.ParentedPrefab).Select(rule =>
                    {
                        GameObject display = Instantiate(rule.followerPrefab);
                        display.transform.parent = children.FindChild(rule.childName);
                        display.transform.localPosition = rule.localPos;
                        display.transform.localRotation = Quaternion.Euler(rule.localAngles);
                        display.transform.localScale = rule.localScale;
                        return display;
                    }).ToList();
                }
                else if (!held && displays.TryGetValue(pair.Key, out List<GameObject> shown))
                {
                    shown.ForEach(Destroy);
                    displays.Remove(pair.Key);
                }
            }
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public Collider collider;
    }

    /// <summary>A unit box scaled by its transform.</summary>
    public class HitBox : MonoBehaviour
    {
        private Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            return transform.TransformPoint(new Vector3(Mathf.Clamp(l.x, -0.5f, 0.5f), Mathf.Clamp(l.y, -0.5f, 0.5f), Mathf.Clamp(l.z, -0.5f, 0.5f)));
        }

        internal bool Overlaps(Collider other) => Physics.Overlaps(ClosestPoint, other.ClosestPoint, transform.position);
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes;
    }

    [Flags]
    public enum DamageType
    {
        Generic = 0,
        SuperFriendlyFire = 1,
        FallDamage = 2,
    }

    public enum DamageColorIndex
    {
        Default,
    }

    public class DotController
    {
        public enum DotIndex
        {
            None = -1,
        }
    }

    public struct ProcChainMask
    {
        public uint mask;
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public GameObject inflictor;
        public float damage;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
        public bool crit;
        public DotController.DotIndex dotIndex;
        public Vector3 force;
        public Vector3 position;
        public ProcChainMask procChainMask;
        public float procCoefficient;
    }

    public class DamageReport
    {
        public readonly DamageInfo damageInfo;
        public readonly HealthComponent victim;
        public readonly GameObject attacker;
        public readonly float damageDealt;
        public readonly float combinedHealthBeforeDamage;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            attacker = damageInfo.attacker;
            this.damageDealt = damageDealt;
            this.combinedHealthBeforeDamage = combinedHealthBeforeDamage;
        }
    }

    /// <summary>Strikes the hurtboxes inside the group's hitboxes, each health component once.</summary>
    public class OverlapAttack
    {
        private readonly List<HealthComponent> ignoredHealthComponentList = new List<HealthComponent>();
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float damage;
        public DamageType damageType;
        public HitBoxGroup hitBoxGroup;

        public bool Fire(List<HealthComponent> hitResults = null)
        {
            bool hit = false;
            foreach (HurtBox hurtBox in UnityEngine.Object.FindObjectsOfType<HurtBox>())
            {
                HealthComponent victim = hurtBox.healthComponent;
                if (!victim || ignoredHealthComponentList.Contains(victim) || victim.gameObject == attacker
                    || TeamComponent.GetObjectTeam(victim.gameObject) == teamIndex
                    || !hitBoxGroup.hitBoxes.Any(box => box && box.Overlaps(hurtBox.collider)))
                {
                    continue;
                }
                ignoredHealthComponentList.Add(victim);
                victim.TakeDamage(new DamageInfo { attacker = attacker, inflictor = inflictor, damage = damage, damageType = damageType, position = hurtBox.transform.position });
                hitResults?.Add(victim);
                hit = true;
            }
            return hit;
        }
    }

    /// <summary>Hurtboxes by team, distance and angle from the origin, less the filtered-out objects.</summary>
    public class BullseyeSearch
    {
        public enum SortMode
        {
            None,
            DistanceAndAngle,
        }

        private List<HurtBox> candidates = new List<HurtBox>();
        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        public TeamMask teamMaskFilter = TeamMask.all;
        public SortMode sortMode;

        public void RefreshCandidates()
        {
            // No line-of-sight test; the game's BullseyeSearch drops targets behind walls by
            // default (filterByLoS).
            var found = UnityEngine.Object.FindObjectsOfType<HurtBox>()
                .Where(h => h.healthComponent && teamMaskFilter.HasTeam(TeamComponent.GetObjectTeam(h.healthComponent.gameObject)))
                .Select(h => new { h, distance = Vector3.Distance(h.transform.position, searchOrigin), angle = Vector3.Angle(searchDirection, h.transform.position - searchOrigin) })
                .Where(c => c.distance <= maxDistanceFilter && c.angle <= maxAngleFilter);
            if (sortMode == SortMode.DistanceAndAngle) found = found.OrderBy(c => c.distance).ThenBy(c => c.angle);
            candidates = found.Select(c => c.h).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public static class CameraRigController
    {
        /// <summary>The stand-in has no camera rigs, so the ray is kept and no distance is added.</summary>
        public static Ray ModifyAimRayIfApplicable(Ray originalAimRay, GameObject target, out float extraRaycastDistance)
        {
            extraRaycastDistance = 0f;
            return originalAimRay;
        }
    }

    public class GlobalEventManager : MonoBehaviour
    {
        public static GlobalEventManager instance { get; private set; }
        public static event Action<DamageReport> onCharacterDeathGlobal;

        private void Awake() => instance = this;
        public void OnCharacterDeath(DamageReport damageReport) => onCharacterDeathGlobal?.Invoke(damageReport);
    }

    public class FireworkLauncher : MonoBehaviour
    {
        public GameObject owner;
        public bool crit;
        public int remaining;
    }

    public class SpawnCard : ScriptableObject
    {
        public struct SpawnResult
        {
            public GameObject spawnedInstance;
            public DirectorSpawnRequest spawnRequest;
            public bool success;
        }

        public GameObject prefab;

        internal virtual GameObject DoSpawn(Vector3 position, DirectorSpawnRequest request)
        {
            GameObject obj = Instantiate(prefab, position, Quaternion.identity);
            NetworkServer.Spawn(obj);
            return obj;
        }
    }

    /// <summary>Its prefab is a master, which spawns its body on the request's team.</summary>
    public class CharacterSpawnCard : SpawnCard
    {
        internal override GameObject DoSpawn(Vector3 position, DirectorSpawnRequest request)
        {
            GameObject obj = base.DoSpawn(position, request);
            CharacterMaster master = obj.GetComponent<CharacterMaster>();
            master.teamIndex = request.teamIndexOverride ?? master.teamIndex;
            master.SpawnBody(position, Quaternion.identity);
            return obj;
        }
    }

    public class DirectorPlacementRule
    {
        public enum PlacementMode
        {
            Direct,
            Approximate,
        }

        public PlacementMode placementMode;
        public float minDistance;
        public float maxDistance;
        public Vector3 position;
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;
        public TeamIndex? teamIndexOverride;
        public GameObject summonerBodyObject;
        public Action<SpawnCard.SpawnResult> onSpawnedServer;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    public class DirectorCore : MonoBehaviour
    {
        public static DirectorCore instance { get; private set; }

        private void Awake() => instance = this;

        /// <summary>Spawns the card within the rule's distances of its position, then calls onSpawnedServer.</summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest request)
        {
            // Placement never fails and success is reported as true. The game's director places on
            // its node graph and can fail, returning null.
            DirectorPlacementRule rule = request.placementRule;
            Vector3 position = rule.position;
            if (rule.placementMode == DirectorPlacementRule.PlacementMode.Approximate)
            {
                float angle = request.rng.RangeFloat(0f, 2f * (float)Math.PI);
                position += new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * request.rng.RangeFloat(rule.minDistance, rule.maxDistance);
            }
            GameObject spawned = request.spawnCard.DoSpawn(position, request);
            request.onSpawnedServer?.Invoke(new SpawnCard.SpawnResult { spawnedInstance = spawned, spawnRequest = request, success = true });
            return spawned;
        }
    }

    public class GenericPickupController : MonoBehaviour
    {
        public struct CreatePickupInfo
        {
            public Vector3 position;
            public Quaternion rotation;
            public PickupIndex pickupIndex;
        }

        public PickupIndex pickupIndex;

        public static GenericPickupController CreatePickup(CreatePickupInfo createPickupInfo)
        {
            var obj = new GameObject("GenericPickup");
            obj.transform.position = createPickupInfo.position;
            obj.AddComponent<NetworkIdentity>();
            GenericPickupController pickup = obj.AddComponent<GenericPickupController>();
            pickup.pickupIndex = createPickupInfo.pickupIndex;
            NetworkServer.Spawn(obj);
            return pickup;
        }
    }

    public class PickupDropletController : MonoBehaviour
    {
        public delegate void PickupDropletOnHitGroundDelegate(ref GenericPickupController.CreatePickupInfo createPickupInfo, ref bool shouldSpawn);
        public static event PickupDropletOnHitGroundDelegate onDropletHitGroundServer;
        public PickupIndex pickupIndex;
        public Vector3 velocity;

        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            var obj = new GameObject("PickupDroplet");
            obj.transform.position = position;
            PickupDropletController droplet = obj.AddComponent<PickupDropletController>();
            droplet.pickupIndex = pickupIndex;
            droplet.velocity = velocity;
        }

        /// <summary>Falls until it meets level geometry, then makes its pickup unless a handler says not to.</summary>
        private void FixedUpdate()
        {
            velocity += Physics.gravity * Time.fixedDeltaTime;
            transform.position += velocity * Time.fixedDeltaTime;
            if (Physics.OverlapSphere(transform.position, 0.5f, LayerIndex.world.mask).Length == 0) return;
            var info = new GenericPickupController.CreatePickupInfo { position = transform.position, rotation = Quaternion.identity, pickupIndex = pickupIndex };
            bool shouldSpawn = true;
            onDropletHitGroundServer?.Invoke(ref info, ref shouldSpawn);
            if (shouldSpawn) GenericPickupController.CreatePickup(info);
            Destroy(gameObject);
        }
    }

    public class PickupIndexNetworker : MonoBehaviour
    {
        public PickupIndex NetworkpickupIndex { get; set; }
    }

    public class PickupPickerController : MonoBehaviour
    {
        public struct Option
        {
            public bool available;
            public PickupIndex pickupIndex;
        }

        public Option[] options;

        public void SetOptionsServer(Option[] newOptions) => options = newOptions.ToArray();
    }

    public class MapZone : MonoBehaviour
    {
        public enum ZoneType
        {
            OutOfBounds,
        }

        private readonly HashSet<Collider> inside = new HashSet<Collider>();
        public ZoneType zoneType;
        /// <summary>Where a body that falls out of bounds is put back.</summary>
        public Transform destination;

        /// <summary>The trigger: each collider that comes inside this zone's box enters it once.</summary>
        private void FixedUpdate()
        {
            BoxCollider box = GetComponent<BoxCollider>();
            foreach (Collider other in Physics.Live(~0).Where(c => c.gameObject != gameObject).ToList())
            {
                bool overlaps = Physics.Overlaps(box.ClosestPoint, other.ClosestPoint, box.transform.position);
                if (overlaps && inside.Add(other)) OnTriggerEnter(other);
                if (!overlaps) inside.Remove(other);
            }
        }

        private void OnTriggerEnter(Collider other) => TryZoneStart(other);

        private void TryZoneStart(Collider other) => On.RoR2.MapZone.Run(TryZoneStartOrig, this, other);

        private static void TryZoneStartOrig(MapZone self, Collider other)
        {
            CharacterBody body = other.GetComponent<CharacterBody>();
            if (self.zoneType != ZoneType.OutOfBounds || !body || !self.destination) return;
            if (body.characterMotor) body.characterMotor.Motor.SetPosition(self.destination.position);
            else body.transform.position = self.destination.position;
        }
    }

    /// <summary>
    /// The game's content that the host makes: body prefabs, the CommandCube, FireworkLauncher and
    /// squid turret spawn card, the hgstandard shader; and the host's own calls to start a run and
    /// spawn bodies.
    /// </summary>
    public static class GameContent
    {
        private static readonly SkillDef primarySkill = new SkillDef
        {
            activationState = new SerializableEntityStateType(typeof(Idle)),
            activationStateMachineName = "Weapon",
            interruptPriority = InterruptPriority.Any,
            skillNameToken = "PRIMARY_NAME",
        };
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>
        {
            BodyPrefab("PlayerBody", 100f, 12f),
            BodyPrefab("MonsterBody", 100f, 12f),
            BodyPrefab("BigMonsterBody", 300f, 20f),
            BodyPrefab("SquidTurretBody", 100f, 12f),
        };
        private static readonly Dictionary<string, UnityEngine.Object> resources = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);

        internal static UnityEngine.Object Load(string path)
        {
            if (resources.Count == 0)
            {
                GameObject cube = Prefab("CommandCube", typeof(NetworkIdentity), typeof(PickupIndexNetworker), typeof(PickupPickerController));
                GameObject launcher = Prefab("FireworkLauncher", typeof(FireworkLauncher));
                GameObject squidMaster = Prefab("SquidTurretMaster", typeof(NetworkIdentity), typeof(CharacterMaster), typeof(Inventory));
                squidMaster.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefabs.First(b => b.name == "SquidTurretBody");
                squidMaster.GetComponent<CharacterMaster>().teamIndex = TeamIndex.Monster;
                resources["prefabs/networkedobjects/CommandCube"] = cube;
                resources["Prefabs/FireworkLauncher"] = launcher;
                resources["SpawnCards/CharacterSpawnCards/cscSquidTurret"] = new CharacterSpawnCard { name = "cscSquidTurret", prefab = squidMaster };
                resources["shaders/deferred/hgstandard"] = new Shader { name = "hgstandard" };
            }
            return resources.TryGetValue(path, out UnityEngine.Object asset) ? asset : null;
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name, false);
            foreach (Type type in components) prefab.AddComponent(type);
            return prefab;
        }

        /// <summary>A body: capsule of height 2 about its origin, a model with "Chest" and "Base", a primary skill on "Weapon".</summary>
        public static GameObject BodyPrefab(string name, float mass, float damage)
        {
            GameObject body = Prefab(name, typeof(NetworkIdentity), typeof(TeamComponent), typeof(InputBankTest), typeof(CharacterBody),
                typeof(HealthComponent), typeof(CharacterMotor), typeof(KinematicCharacterMotor), typeof(Rigidbody), typeof(SkillLocator),
                typeof(GenericSkill), typeof(EntityStateMachine), typeof(Interactor), typeof(ModelLocator), typeof(CapsuleCollider), typeof(HurtBox));
            body.GetComponent<CharacterBody>().damage = damage;
            body.GetComponent<HealthComponent>().health = 1000f;
            body.GetComponent<Rigidbody>().mass = mass;
            body.GetComponent<Rigidbody>().isKinematic = true;
            body.GetComponent<GenericSkill>().baseSkill = primarySkill;
            body.GetComponent<SkillLocator>().primary = body.GetComponent<GenericSkill>();
            body.GetComponent<EntityStateMachine>().customName = "Weapon";
            body.GetComponent<EntityStateMachine>().mainStateType = new SerializableEntityStateType(typeof(Idle));
            body.GetComponent<HurtBox>().healthComponent = body.GetComponent<HealthComponent>();
            body.GetComponent<HurtBox>().collider = body.GetComponent<CapsuleCollider>();
            GameObject model = Prefab("mdl" + name, typeof(ChildLocator), typeof(CharacterModel));
            GameObject chest = Prefab("Chest");
            GameObject bottom = Prefab("Base");
            model.transform.parent = body.transform;
            chest.transform.parent = model.transform;
            chest.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            bottom.transform.parent = model.transform;
            bottom.transform.localPosition = new Vector3(0f, -1f, 0f);
            model.GetComponent<ChildLocator>().children = new[] { chest.transform, bottom.transform };
            body.GetComponent<ModelLocator>().modelTransform = model.transform;
            return body;
        }

        /// <summary>Starts a run as its host: the run, the global event manager and the director.</summary>
        public static Run StartRun()
        {
            NetworkServer.active = true;
            var run = new GameObject("Run");
            run.AddComponent<GlobalEventManager>();
            run.AddComponent<DirectorCore>();
            return run.AddComponent<Run>();
        }

        /// <summary>A master of the team that spawns the named body; a player's master has a NetworkUser.</summary>
        public static CharacterBody Spawn(string bodyName, Vector3 position, TeamIndex team, bool player = false)
        {
            var obj = new GameObject(bodyName + "Master");
            obj.AddComponent<NetworkIdentity>();
            obj.AddComponent<Inventory>();
            CharacterMaster master = obj.AddComponent<CharacterMaster>();
            master.bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            master.teamIndex = team;
            NetworkServer.Spawn(obj);
            if (player) obj.AddComponent<NetworkUser>().master = master;
            return master.SpawnBody(position, Quaternion.identity);
        }
    }
}

namespace RoR2.Networking
{
    public class GameNetworkManager : MonoBehaviour
    {
        /// <summary>A client connected: through the hooks; the game's own handling marks it ready.</summary>
        public void OnClientConnect(NetworkConnection conn) =>
            On.RoR2.Networking.GameNetworkManager.Run((self, c) => ClientScene.Ready(c), this, conn);
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public int baseMaxStock;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool fullRestockOnAssign;
        public InterruptPriority interruptPriority;
        public bool isBullets;
        public bool isCombatSkill;
        public bool mustKeyPress;
        public bool noSprint;
        public int rechargeStock;
        public int requiredStock;
        public float shootDelay;
        public int stockToConsume;
        public Sprite icon;
        public string skillDescriptionToken;
        public string skillName;
        public string skillNameToken;
    }
}
