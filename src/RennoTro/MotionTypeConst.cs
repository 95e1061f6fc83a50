namespace RennoTro
{
    public class MotionTypeConst
    {
        /// <summary>
        /// How a motion segment moves from its start state to its end state.
        /// </summary>
        public enum MotionType
        {
            /// <summary>
            /// Position and velocity change linearly with time; facing turns at a steady rate
            /// the short way round.
            /// </summary>
            LINEAR_LERP,
        }
    }
}
