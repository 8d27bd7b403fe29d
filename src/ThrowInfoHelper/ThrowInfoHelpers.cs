/*
 * Plain parameter holders read by ThrowInfo's constructors: one for position-driven motion, one
 * for velocity-driven motion, and one for duration, damage, thrower, event lists and throw type.
 * They do no checks, so unset fields stay zero or null, and lists are handed over by reference.
 */
using System.Collections.Generic;
using UnityEngine;
using Arms.Math;
using Arms.Misc;

namespace Arms.ThrowInfoHelper
{
    public class ThrowInfoPosition
    {
        public Vector3 initialPosition;
        public AnimationVector deltaPosition;

        public ThrowInfoPosition()
        {
        }
    }

    public class ThrowInfoVelocity
    {
        public Vector3 initialImpulse;
        public AnimationVector drivenDirection;
        public AnimationCurve drivenVelocity;

        public ThrowInfoVelocity()
        {
        }
    }

    public class ThrowInfoDamage
    {
        public float throwDuration;
        public float thrownDamage;
        public ThrowabilityController thrower;
        public List<TimedEvent> timedEvents;
        public List<BaseEvent> impactEvents;
        public ThrowType throwType;

        public ThrowInfoDamage()
        {
        }
    }
}
