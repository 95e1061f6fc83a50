using System;
using UnityEngine;

namespace GCore
{
    /// <summary>
    /// Small maths helpers on the ground (XZ) plane.
    /// Angle convention, shared with the game server's p_movement_event.angle: radians measured
    /// from +Z toward +X, as the engine's yaw, so the facing for angle a is (sin a, 0, cos a);
    /// 0 faces +Z, PI/2 faces +X, -PI/2 faces -X and PI faces -Z.
    /// </summary>
    public static class MathUnity
    {
        private const double TWO_PI = Math.PI * 2.0;

        public static bool IsZero(float v, float eps)
        {
            return Math.Abs(v) < eps;
        }

        /// <summary>
        /// A copy with y set to 0, not normalised: (1, 2, 3) gives (1, 0, 3).
        /// </summary>
        public static Vector3 Vector3ZeroY(Vector3 v)
        {
            return new Vector3(v.x, 0, v.z);
        }

        /// <summary>
        /// Distance on the ground plane; heights are ignored.
        /// </summary>
        public static float GetDistance2D(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dz * dz);
        }

        /// <summary>
        /// Unit facing on the ground plane for an angle in radians: (sin a, 0, cos a).
        /// </summary>
        public static Vector3 AngleToVector2D(float angle)
        {
            return new Vector3((float)Math.Sin(angle), 0, (float)Math.Cos(angle));
        }

        /// <summary>
        /// Inverse of AngleToVector2D, in [-PI, PI]; y is ignored and the length need not be 1.
        /// A vector with no ground part gives 0.
        /// </summary>
        public static float Vector2DToAngle(Vector3 v)
        {
            return (float)Math.Atan2(v.x, v.z);
        }

        /// <summary>
        /// Wraps an angle in radians into [-PI, PI] by whole turns, e.g. 3PI/2 gives -PI/2.
        /// </summary>
        public static float NormalizeAngleNegPIToPI(float angle)
        {
            return (float)(angle - TWO_PI * Math.Floor((angle + Math.PI) / TWO_PI));
        }
    }
}
