/*
 * Describes one thrown or dropped object: how it moves, its damage, its thrower and the events it
 * carries. It is built from a ThrowInfoPosition for position-driven motion or a ThrowInfoVelocity
 * for velocity-driven motion, each paired with a ThrowInfoDamage, while the parameterless
 * constructor produces a drop. InitiateThrow copies an existing info and flags the copy as a
 * throw, and copies share the same curves and event lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Arms.Math;
using Arms.Misc;

namespace Arms.ThrowInfoHelper
{
    public class ThrowInfo
    {
        public float duration;
        public ThrowType throwingType;
        public UnityEngine.GameObject target;
        public bool isDrop;
        public bool isThrow;

        public ThrowTranslation translationType;

        private UnityEngine.Vector3 internalPosition;
        private AnimationVector deltaPosition;

        private UnityEngine.Vector3 internalVelocity;
        private AnimationVector drivenDirection;
        private AnimationCurve drivenVelocity;

        private float throwDamage;
        private ThrowabilityController throw_controller;

        private List<TimedEvent> TimedEvents;
        private List<BaseEvent> ImpactEvents;

        /// <summary>
        /// Position mode returns the start position plus deltaPosition(t) scaled by deltaT, so
        /// start (0, 0, 0), delta (0, 2, 0) and deltaT 0.5 give (0, 1, 0). Velocity mode ignores
        /// deltaT and returns the impulse plus speed(t) times direction(t), so impulse (0, 5, 0),
        /// speed 10 and direction (1, 0, 0) give (10, 5, 0).
        /// </summary>
        public UnityEngine.Vector3 Evaluate(float t, float deltaT)
        {
            if (translationType == ThrowTranslation.Position)
            {
                return internalPosition + deltaPosition.Evaluate(t) * deltaT;
            }
            else if (translationType == ThrowTranslation.Velocity)
            {
                return internalVelocity + drivenVelocity.Evaluate(t) * drivenDirection.Evaluate(t);
            }
            else
            {
                Debug.Log("ThrowInfo.Evaluate error: translationType not set");
                return UnityEngine.Vector3.zero;
            }
        }

        public float GetDamage()
        {
            return throwDamage;
        }

        public ThrowabilityController GetThrowController()
        {
            return throw_controller;
        }

        public List<TimedEvent> GetTimedEvents()
        {
            return TimedEvents;
        }

        public List<BaseEvent> GetImpactEvents()
        {
            return ImpactEvents;
        }

        public ThrowType GetThrowType()
        {
            return throwingType;
        }

        public ThrowInfo InitiateThrow()
        {
            // The copy constructor clears isDrop, so a thrown copy is never also marked as a drop.
            ThrowInfo temp = new ThrowInfo(this);
            temp.isThrow = true;
            return temp;
        }

        private float max_time = 120f;

        public ThrowInfo()
        {
            // A drop gets empty event lists and no curves or damage.
            isDrop = true;
            isThrow = false;
            TimedEvents = new List<TimedEvent>();
            ImpactEvents = new List<BaseEvent>();
        }

        /// <summary>
        /// Reference fields are copied as references, so adding to TimedEvents or ImpactEvents
        /// through the copy changes the source too. target is not copied and starts null.
        /// </summary>
        public ThrowInfo(ThrowInfo a)
        {
            isDrop = false;
            isThrow = false;
            duration = a.duration;
            translationType = a.translationType;
            internalPosition = a.internalPosition;
            deltaPosition = a.deltaPosition;
            internalVelocity = a.internalVelocity;
            drivenDirection = a.drivenDirection;
            drivenVelocity = a.drivenVelocity;
            throwDamage = a.throwDamage;
            throw_controller = a.throw_controller;
            TimedEvents = a.TimedEvents;
            ImpactEvents = a.ImpactEvents;
            throwingType = a.throwingType;
        }

        /// <summary>
        /// Velocity fields stay at their defaults, and only the position fields and damage data are
        /// filled.
        /// </summary>
        public ThrowInfo(ThrowInfoPosition info, ThrowInfoDamage d_info)
        {
            isDrop = false;
            isThrow = false;
            translationType = ThrowTranslation.Position;
            internalPosition = info.initialPosition;
            deltaPosition = info.deltaPosition;
            throwDamage = d_info.thrownDamage;
            throw_controller = d_info.thrower;
            TimedEvents = d_info.timedEvents;
            ImpactEvents = d_info.impactEvents;
            duration = d_info.throwDuration;
            throwingType = d_info.throwType;
        }

        public ThrowInfo(ThrowInfoVelocity info, ThrowInfoDamage d_info)
        {
            isDrop = false;
            isThrow = false;
            translationType = ThrowTranslation.Velocity;
            internalVelocity = info.initialImpulse;
            drivenVelocity = info.drivenVelocity;
            drivenDirection = info.drivenDirection;
            throwDamage = d_info.thrownDamage;
            throw_controller = d_info.thrower;
            TimedEvents = d_info.timedEvents;
            ImpactEvents = d_info.impactEvents;
            duration = d_info.throwDuration;
            throwingType = d_info.throwType;
        }
    }
}
