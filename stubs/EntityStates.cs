// Stand-in for the game's entity states (EntityStates): the states that the game's
// EntityStateMachine runs. Not the real game code.
using System;
using RoR2;
using UnityEngine;

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Pain,
        Stun,
        Frozen,
        Vehicle,
        Death,
    }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;
        public float age;

        protected GameObject gameObject => outer.gameObject;
        protected CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        protected InputBankTest inputBank => outer.GetComponent<InputBankTest>();

        public static EntityState Instantiate(SerializableEntityStateType type) => Instantiate(type.stateType);
        public static EntityState Instantiate(Type type) => (EntityState)Activator.CreateInstance(type);

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void Update()
        {
            age += Time.deltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        /// <summary>
        /// Starts at the body's position; the game's EntityState starts the ray at the input bank's
        /// aim origin.
        /// </summary>
        protected Ray GetAimRay() => new Ray(characterBody.transform.position, inputBank.aimDirection);
    }

    public class Idle : EntityState
    {
    }

    public class BaseState : EntityState
    {
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;

        /// <summary>Whether the key of the skill slot that started this state is held.</summary>
        protected bool IsKeyDownAuthority()
        {
            SkillLocator skills = outer.GetComponent<SkillLocator>();
            // Any slot other than primary, and a missing SkillLocator, reads skill2; the game maps
            // secondary, utility and special to skill2 through skill4.
            return skills && activatorSkillSlot == skills.primary ? inputBank.skill1.down : inputBank.skill2.down;
        }
    }

    /// <summary>Aims while the key is held; on release, after the minimum duration, fires and returns to main.</summary>
    public abstract class AimThrowableBase : BaseSkillState
    {
        public struct TrajectoryInfo
        {
            public Ray finalRay;
            public Vector3 hitPoint;
            public float travelTime;
            public float speedOverride;
        }

        public GameObject arcVisualizerPrefab;
        public GameObject endpointVisualizerPrefab;
        public float endpointVisualizerRadiusScale;
        public float projectileBaseSpeed;
        public float detonationRadius;
        public float baseMinimumDuration;
        public bool useGravity;
        public bool setFuse;
        protected TrajectoryInfo currentTrajectoryInfo;

        public override void Update()
        {
            base.Update();
            UpdateTrajectoryInfo(out currentTrajectoryInfo);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!KeyIsDown() && fixedAge >= baseMinimumDuration)
            {
                FireProjectile();
                outer.SetNextStateToMain();
            }
        }

        protected abstract void FireProjectile();

        protected virtual bool KeyIsDown() => IsKeyDownAuthority();

        /// <summary>Where a throw at the base speed along the aim lands after one second.</summary>
        protected virtual void UpdateTrajectoryInfo(out TrajectoryInfo dest)
        {
            // No raycast here, and travel time is fixed at one second; the game's version casts
            // along the aim and solves an arc to what it hits.
            Ray aim = GetAimRay();
            dest = new TrajectoryInfo
            {
                finalRay = aim,
                travelTime = 1f,
                speedOverride = projectileBaseSpeed,
                hitPoint = aim.GetPoint(projectileBaseSpeed) + (useGravity ? Physics.gravity * 0.5f : Vector3.zero),
            };
        }
    }
}

namespace EntityStates.Toolbot
{
    public class AimStunDrone : AimThrowableBase
    {
        protected override void FireProjectile()
        {
            Debug.Log("AimStunDrone fired from " + gameObject);
        }
    }
}
