using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The animator states that the animation tools know, by index. State names are the
    /// animation ids as strings (MatchPlayer plays animId.ToString()): 9000 run, 9001 lock move,
    /// 9002 keeper holding the ball, and the actions numbered 1000 + 10 * ActionHandleType +
    /// variant, e.g. 1010 shoot and 1011 its mirrored (left-footed) copy.
    /// </summary>
    public static class AnimationNameDefinition
    {
        public static readonly string[] NAMES = new string[] {
              "9000", "9001", "9002"
            , "1010", "1011"    // shoot
            , "1020", "1021"    // pass
            , "1040"            // dribble
            , "1050", "1051"    // past
            , "1060"            // steal
            , "1090", "1091"    // tackle
            , "1100"            // dash
        };

        private static readonly Dictionary<int, int> _indexByHash = new Dictionary<int, int>();

        static AnimationNameDefinition()
        {
            for (int i = 0; i < NAMES.Length; ++i)
            {
                _indexByHash[Animator.StringToHash(NAMES[i])] = i;
            }
        }

        /// <summary>
        /// The index in NAMES of the state with that short name hash, or -1 for a state not
        /// listed.
        /// </summary>
        public static int GetNameByHash(int shortNameHash)
        {
            int index;
            return _indexByHash.TryGetValue(shortNameHash, out index) ? index : -1;
        }
    }
}
