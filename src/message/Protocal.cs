/*
 * Converts wire integers to floats by dividing by 100, so 1234 becomes 12.34.
 */
namespace message
{
    public class Protocal
    {
        private const float F32TOINT_FACTOR = 100f;

        public Protocal()
        {
        }

        public static float Int2Float(int v)
        {
            return (((float) v) / F32TOINT_FACTOR);
        }
    }
}
