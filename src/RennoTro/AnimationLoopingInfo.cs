namespace RennoTro
{
    /// <summary>
    /// Which animator states (animation ids) loop.
    /// </summary>
    public static class AnimationLoopingInfo
    {
        /// <summary>
        /// The locomotion states: 9000 run, 9001 lock move, 9002 keeper holding the ball.
        /// </summary>
        private static readonly int[] LOOPING_IDS = new int[] { 9000, 9001, 9002 };

        public static bool IsLooping(int animId)
        {
            return System.Array.IndexOf(LOOPING_IDS, animId) >= 0;
        }
    }
}
