using EntityStates.ArmsStates;
using RoR2;

namespace EntityStates.ArmsStates
{
    /// <summary>
    /// Entity state for the throw skill: on entry it caches the body's ThrowabilityController, and
    /// each fixed tick a fresh primary press sets hasThrown and records the time. It returns to the
    /// main state once more than duration has passed since the recorded time. throwTime starts at
    /// 0, so with no press the state ends after 0.1 s; a press at fixedAge 0.05 moves the exit to
    /// just after 0.15. Leaving the state always destroys the controller's target indicator.
    /// </summary>
    public class ThrowSkill : BaseState
    {
        private Arms.ThrowabilityController controller;
        private float throwTime;
        private float duration = 0.1f;
        private UnityEngine.GameObject target;
        public override void OnEnter()
        {
            base.OnEnter();
            this.controller = gameObject.GetComponent<Arms.ThrowabilityController>();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.characterBody.inputBank.skill1.justPressed)
            {
                this.ThrowPassenger();
                this.throwTime = base.fixedAge;
            }
            if ((base.fixedAge - this.throwTime) > this.duration)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            controller.DestroyTargetIndicator();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // PrioritySkill or higher can interrupt this state.
            return InterruptPriority.PrioritySkill;
        }

        private void ThrowPassenger()
        {
            // Only raises the flag on the controller; no force or projectile is applied here.
            this.controller.hasThrown = true;
        }
    }
}
