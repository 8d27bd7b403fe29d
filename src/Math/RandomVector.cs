/*
 * Returns v0 rotated by a random angle between d0 and d1 degrees about a random axis perpendicular
 * to v0. The result lies in a cone around v0 and keeps its length.
 */
using RoR2;
using System;
using UnityEngine;

namespace Arms.Math
{
    public class RandomVector
    {
        public static Vector3 GetDeviatedVector(Vector3 v0, float d0, float d1)
        {
            // If v0 is parallel to Vector3.up the cross product is zero, so Vector3.right is used.
            Vector3 orthogonal = Vector3.Cross(v0, Vector3.up).normalized;
            if (orthogonal == Vector3.zero)
            {
                orthogonal = Vector3.Cross(v0, Vector3.right).normalized;
            }
            // Second perpendicular axis, so that orthogonal and this vector span the plane normal
            // to v0.
            Vector3 orthogonal_rotated = Vector3.Cross(v0, orthogonal).normalized;
            float longitude = UnityEngine.Random.Range(0.0f, 360.0f);
            Vector3 rotation = (Mathf.Cos(longitude) * orthogonal_rotated + Mathf.Sin(longitude) * orthogonal).normalized;

            float angle = UnityEngine.Random.Range(d0, d1);
            return Quaternion.AngleAxis(angle, rotation) * v0;
        }
    }
}
