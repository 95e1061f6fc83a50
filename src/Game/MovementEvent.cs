/*
 * Couples a p_movement_event message with an integer timestamp; the constructor simply stores both
 * into public fields without checks.
 */
using message;

namespace Game
{
	/// <summary>
	/// 英雄移动的事件
	/// </summary>
    public sealed class MovementEvent
    {
        public p_movement_event data;
        public int timestamp;

        public MovementEvent(p_movement_event data, int timestamp)
        {
            this.data = data;
            this.timestamp = timestamp;
        }
    }
}
