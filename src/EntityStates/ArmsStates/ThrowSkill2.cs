using UnityEngine;
using RoR2;

using EntityStates.Toolbot;
using EntityStates.ArmsStates;

namespace EntityStates.ArmsStates
{
    /// <summary>
    /// Aim-and-throw variant built on AimThrowableBase. It copies the arc and endpoint visualizer
    /// prefabs from the game's AimStunDrone state and takes its projectile speed from the
    /// controller's catPowerInfo.baseImpulse. Its FireProjectile spawns nothing and only sets
    /// hasThrown on the controller.
    /// </summary>
    public class ThrowSkill2 : AimThrowableBase
    {
        Arms.ThrowabilityController controller;
        AimStunDrone goodState;

        public override void OnEnter()
        {
            if (goodState == null)
                goodState = Instantiate(typeof(AimStunDrone)) as AimStunDrone;

            controller = gameObject.GetComponent<Arms.ThrowabilityController>();
            Debug.Log(gameObject);
            Debug.Log(controller);

            // These fields are all set before base.OnEnter runs so the base aiming logic starts
            // from them.
            projectileBaseSpeed = controller.catPowerInfo.baseImpulse;
            useGravity = true;
            detonationRadius = 0.2f;
            baseMinimumDuration = 0.1f;
            arcVisualizerPrefab = goodState.arcVisualizerPrefab;
            endpointVisualizerPrefab = goodState.endpointVisualizerPrefab;
            endpointVisualizerRadiusScale = 4;
            setFuse = false;
            base.OnEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        protected override void FireProjectile()
        {
            Debug.Log("Throw");
            // Replaces the base projectile launch: releasing the throw only flags the controller.
            controller.hasThrown = true;
        }

        protected override void UpdateTrajectoryInfo(out AimThrowableBase.TrajectoryInfo dest)
        {
            base.UpdateTrajectoryInfo(out dest);
        }

        public override InterruptPriority GetMinimumInterruptPriority()

        {
            return InterruptPriority.PrioritySkill;
        }

        protected override bool KeyIsDown()
        {
            // Whether the key is still held is taken from the authority-side input check.
            return IsKeyDownAuthority();
        }
    }
}
