using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// Free ball flight over the pitch: gravity in the air, bounces on the ground (y = 0) and
    /// rolling friction once the bounces have died out. Walls are left to the caller.
    /// </summary>
    public class BallPhysics : Singleton<BallPhysics>
    {
        public const float GRAVITY = 9.8f;

        /// <summary>
        /// Share of the vertical speed kept by a bounce, e.g. landing at 5 m/s leaves at 3.
        /// </summary>
        public const float BOUNCE_DAMPING = 0.6f;

        /// <summary>
        /// A bounce slower than this (m/s) does not leave the ground: the ball rolls instead.
        /// </summary>
        public const float MIN_BOUNCE_SPEED = 0.5f;

        /// <summary>
        /// Deceleration of a rolling ball in m/s², until it stops.
        /// </summary>
        public const float ROLLING_DECELERATION = 0.3f * GRAVITY;

        /// <summary>
        /// The ball's state dt seconds after (pos, vel). Any dt works: landings and bounces
        /// inside the step are found exactly. A ball below the ground starts on it.
        /// </summary>
        public void PredictBallState(Vector3 pos, Vector3 vel, float dt, out Vector3 endPos, out Vector3 endVel)
        {
            Vector3 p = pos;
            Vector3 v = vel;
            float remaining = Mathf.Max(dt, 0f);
            if (p.y < 0f)
            {
                p.y = 0f;
            }

            while (remaining > 0f)
            {
                if (p.y <= 0f && v.y <= 0f)
                {
                    p.y = 0f;
                    float up = -v.y * BOUNCE_DAMPING;
                    if (up < MIN_BOUNCE_SPEED)
                    {
                        v.y = 0f;
                        roll(ref p, ref v, remaining);
                        break;
                    }
                    v.y = up;
                }

                // Time until the ball is back on the ground: p.y + v.y t - g t²/2 = 0.
                float landing = (v.y + Mathf.Sqrt(v.y * v.y + 2f * GRAVITY * p.y)) / GRAVITY;
                if (landing >= remaining)
                {
                    fly(ref p, ref v, remaining);
                    break;
                }
                fly(ref p, ref v, landing);
                p.y = 0f;
                remaining -= landing;
            }

            endPos = p;
            endVel = v;
        }

        private static void fly(ref Vector3 p, ref Vector3 v, float t)
        {
            p = p + v * t + new Vector3(0, -0.5f * GRAVITY * t * t, 0);
            v.y -= GRAVITY * t;
        }

        /// <summary>
        /// Slows the ball along the ground until it stops, never turning it back.
        /// </summary>
        private static void roll(ref Vector3 p, ref Vector3 v, float t)
        {
            float speed = v.magnitude;
            if (speed <= 0f)
            {
                return;
            }
            float stopping = speed / ROLLING_DECELERATION;
            float moving = t < stopping ? t : stopping;
            Vector3 dir = v / speed;
            float endSpeed = speed - ROLLING_DECELERATION * moving;
            p = p + dir * ((speed + endSpeed) * 0.5f * moving);
            v = dir * endSpeed;
        }
    }
}
