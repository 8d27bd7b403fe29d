/*
 * Animates a Vector3 as three independent AnimationCurves, one per axis, sampled at the same time.
 * Every constructor and factory sets each curve's postWrapMode to ClampForever, so times after the
 * last key keep the final value. Integrate approximates the area under the vector curve with a
 * fixed 20-step left Riemann sum over Evaluate.
 */
using System;
using UnityEngine;

namespace Arms.Math
{
    public class AnimationVector
    {
        private AnimationCurve x;
        private AnimationCurve y;
        private AnimationCurve z;
        /// <summary>
        /// The field is static and private, so every instance shares it. It is only ever false, so
        /// Evaluate returns raw, unnormalized values.
        /// </summary>
        private static bool normalized = false;
        private bool clamp = true;

        public AnimationVector()
        {
            x = new AnimationCurve();
            y = new AnimationCurve();
            z = new AnimationCurve();
            x.postWrapMode = WrapMode.ClampForever;
            y.postWrapMode = WrapMode.ClampForever;
            z.postWrapMode = WrapMode.ClampForever;
        }

        /// <summary>
        /// Curves are stored by reference, and their wrap mode is set on the caller's own objects.
        /// </summary>
        public AnimationVector(AnimationCurve nx, AnimationCurve ny, AnimationCurve nz)
        {
            x = nx;
            y = ny;
            z = nz;
            x.postWrapMode = WrapMode.ClampForever;
            y.postWrapMode = WrapMode.ClampForever;
            z.postWrapMode = WrapMode.ClampForever;
        }

        public static AnimationVector Constant(float timeStart, float timeEnd, Vector3 value)
        {
            AnimationCurve x = AnimationCurve.Constant(timeStart, timeEnd, value.x);
            AnimationCurve y = AnimationCurve.Constant(timeStart, timeEnd, value.y);
            AnimationCurve z = AnimationCurve.Constant(timeStart, timeEnd, value.z);
            x.postWrapMode = WrapMode.ClampForever;
            y.postWrapMode = WrapMode.ClampForever;
            z.postWrapMode = WrapMode.ClampForever;
            return new AnimationVector(x, y, z);
        }

        public static AnimationVector EaseInOut(float timeStart, Vector3 valueStart, float timeEnd, Vector3 valueEnd)
        {
            AnimationCurve x = AnimationCurve.EaseInOut(timeStart, valueStart.x, timeEnd, valueEnd.x);
            AnimationCurve y = AnimationCurve.EaseInOut(timeStart, valueStart.y, timeEnd, valueEnd.y);
            AnimationCurve z = AnimationCurve.EaseInOut(timeStart, valueStart.z, timeEnd, valueEnd.z);
            x.postWrapMode = WrapMode.ClampForever;
            y.postWrapMode = WrapMode.ClampForever;
            z.postWrapMode = WrapMode.ClampForever;
            return new AnimationVector(x, y, z);
        }

        public static AnimationVector Linear(float timeStart, Vector3 valueStart, float timeEnd, Vector3 valueEnd)
        {
            AnimationCurve x = AnimationCurve.Linear(timeStart, valueStart.x, timeEnd, valueEnd.x);
            AnimationCurve y = AnimationCurve.Linear(timeStart, valueStart.y, timeEnd, valueEnd.y);
            AnimationCurve z = AnimationCurve.Linear(timeStart, valueStart.z, timeEnd, valueEnd.z);
            x.postWrapMode = WrapMode.ClampForever;
            y.postWrapMode = WrapMode.ClampForever;
            z.postWrapMode = WrapMode.ClampForever;
            return new AnimationVector(x, y, z);
        }

        public Vector3 Evaluate(float time)
        {
            Vector3 res = new Vector3(x.Evaluate(time), y.Evaluate(time), z.Evaluate(time));
            if (normalized)
            {
                return res.normalized;
            }
            return res;
        }

        public Vector3 Integrate(float t0, float t1)
        {
            // Equal bounds return zero at once instead of summing twenty zero-width steps.
            if (t1 == t0)
            {
                Debug.Log("zero");
                return Vector3.zero;
            }
            int steps = 20;
            float delta = (t1 - t0) / steps;
            Vector3 res = Vector3.zero;
            for (int i = 0; i < steps; i++)
            {
                // Samples at the left edge of each step, so t1 itself is never evaluated. For a
                // linear x curve from 0 at time 0 to 1 at time 1, delta is 0.05 and the sum is
                // 0.0025 × (0 + 1 + … + 19) = 0.475, slightly under the exact 0.5. A constant (2,
                // 0, 0) gives exactly (2, 0, 0).
                res += Evaluate(t0 + i * delta) * delta;
            }
            return res;
        }
    }
}
