namespace Game
{
    public static class AnimationHelper
    {
        /// <summary>
        /// The states that play another state's clip mirrored left to right.
        /// </summary>
        private static readonly string[] MIRRORED = new string[] { "1011", "1021", "1051", "1091" };

        /// <summary>
        /// Whether the state at this AnimationNameDefinition index is mirrored; false for an
        /// index outside the table.
        /// </summary>
        public static bool IsMirror(int index)
        {
            if (index < 0 || index >= AnimationNameDefinition.NAMES.Length)
            {
                return false;
            }
            return System.Array.IndexOf(MIRRORED, AnimationNameDefinition.NAMES[index]) >= 0;
        }
    }
}
