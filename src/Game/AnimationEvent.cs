/*
 * Wraps a p_animation_event message with an integer timestamp; the constructor sets both public
 * fields.
 */
using message;

namespace Game
{
    public sealed class AnimationEvent
    {
        public p_animation_event data;
        public int timestamp;

        public AnimationEvent(p_animation_event data, int timestamp)
        {
            this.data = data;
            this.timestamp = timestamp;
        }
    }
}
