using GCore;

namespace RennoTro
{
    /// <summary>
    /// A motion segment played from a start time on the game clock.
    /// </summary>
    public class MotionPlan
    {
        private readonly MotionSegment _motion;
        private TimeAbs _startGameTime;

        public MotionPlan(TimeAbs startGameTime, MotionSegment motion)
        {
            _startGameTime = startGameTime;
            _motion = motion;
        }

        public void SetStartGameTime(TimeAbs t)
        {
            _startGameTime = t;
        }

        /// <summary>
        /// The plan's segment; a locomotion plan has one, index 0.
        /// </summary>
        public MotionSegment GetMotion(int idx)
        {
            return _motion;
        }

        /// <summary>
        /// The segment's state (MotionSegment.Predict) at game time t, counted from the plan's
        /// start. The result is a new object each call.
        /// </summary>
        public void PredictMotion(out SpatialAttributes sa, TimeAbs t)
        {
            sa = _motion.Predict(t - _startGameTime);
        }
    }
}
