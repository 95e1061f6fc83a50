/*
 * Couples a p_ball_movement_event message with an integer timestamp, both passed to the
 * constructor and exposed publicly.
 */
using message;

namespace Game
{
    public sealed class BallMovementEvent
    {
        public p_ball_movement_event data;
        public int timestamp;

        public BallMovementEvent(p_ball_movement_event data, int timestamp)
        {
            this.data = data;
            this.timestamp = timestamp;
        }
    }
}
