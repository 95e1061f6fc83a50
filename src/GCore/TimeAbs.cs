namespace GCore
{
    /// <summary>
    /// An absolute point on the game clock, in seconds since the match clock started.
    /// </summary>
    public struct TimeAbs
    {
        private readonly float _seconds;

        public TimeAbs(float seconds)
        {
            _seconds = seconds;
        }

        public float Seconds
        {
            get { return _seconds; }
        }

        /// <summary>
        /// The time from b to a in seconds, negative when a is earlier; e.g. 2.5 s minus 1 s gives
        /// 1.5.
        /// </summary>
        public static float operator -(TimeAbs a, TimeAbs b)
        {
            return a._seconds - b._seconds;
        }
    }
}
