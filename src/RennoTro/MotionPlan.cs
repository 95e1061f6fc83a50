using System.Collections.Generic;
using GCore;

namespace RennoTro
{
    /// <summary>
    /// Motion segments played one after another from a start time on the game clock.
    /// </summary>
    public class MotionPlan
    {
        private readonly List<MotionSegment> _motions;
        private TimeAbs _startGameTime;

        public MotionPlan(TimeAbs startGameTime, params MotionSegment[] motions)
        {
            _startGameTime = startGameTime;
            _motions = new List<MotionSegment>(motions);
        }

        public void SetStartGameTime(TimeAbs t)
        {
            _startGameTime = t;
        }

        public MotionSegment GetMotion(int idx)
        {
            return _motions[idx];
        }

        /// <summary>
        /// The state at game time t: before the start it is the first segment's start state,
        /// after the last segment it stays at that segment's end state. The result is a new
        /// object each call.
        /// </summary>
        public void PredictMotion(out SpatialAttributes sa, TimeAbs t)
        {
            float elapsed = t - _startGameTime;
            int last = _motions.Count - 1;
            int i = 0;
            while (i < last && elapsed > _motions[i].Duration)
            {
                elapsed -= _motions[i].Duration;
                ++i;
            }
            sa = _motions[i].Predict(elapsed);
        }
    }
}
