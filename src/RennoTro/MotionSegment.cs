using GCore;
using UnityEngine;

namespace RennoTro
{
    /// <summary>
    /// One segment of a motion plan: from a start state to an end state over a duration.
    /// </summary>
    public class MotionSegment
    {
        private readonly MotionTypeConst.MotionType _type;
        private readonly SpatialAttributes _start = new SpatialAttributes();
        private readonly SpatialAttributes _end = new SpatialAttributes();

        public MotionSegment(MotionTypeConst.MotionType type)
        {
            _type = type;
        }

        /// <summary>
        /// Length in seconds; 0 jumps straight to the end state.
        /// </summary>
        public float Duration { get; private set; }

        public void SetStartSpatialAttribute(Vector3 pos, Vector3 facing, Vector3 vel)
        {
            _start.Set(pos, facing, vel);
        }

        public void SetEndSpatialAttribute(Vector3 pos, Vector3 facing, Vector3 vel)
        {
            _end.Set(pos, facing, vel);
        }

        /// <summary>
        /// A negative duration counts as 0.
        /// </summary>
        public void SetDuration(float sec)
        {
            Duration = Mathf.Max(sec, 0f);
        }

        /// <summary>
        /// The state at elapsed seconds into the segment, clamped to [0, Duration]: at or past
        /// the end, and always when Duration is 0, it is the end state as set. In between, LINEAR_LERP moves position and
        /// velocity in a straight line and turns the facing by the smaller angle, e.g. from +Z
        /// to -X half way faces (-0.71, 0, 0.71).
        /// </summary>
        public SpatialAttributes Predict(float elapsed)
        {
            if (elapsed >= Duration || Duration <= 0f)
            {
                return _end.Clone();
            }

            float t = elapsed <= 0f ? 0f : elapsed / Duration;
            SpatialAttributes sa = new SpatialAttributes();
            switch (_type)
            {
                case MotionTypeConst.MotionType.LINEAR_LERP:
                    float startAngle = _start.GetFacingAngle();
                    float turn = MathUnity.NormalizeAngleNegPIToPI(_end.GetFacingAngle() - startAngle);
                    sa.position = Vector3.Lerp(_start.position, _end.position, t);
                    sa.velocity = Vector3.Lerp(_start.velocity, _end.velocity, t);
                    sa.SetFacingByAngle(startAngle + turn * t);
                    break;
            }
            return sa;
        }
    }
}
