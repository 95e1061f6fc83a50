// Stand-in for TsiU (third-party AI toolkit): its start and stop; the stop makes the logger forget its listeners.
namespace TsiU
{
    public static class TAIToolkit
    {
        /// <summary>The logger needs no setting up here.</summary>
        public static void Init()
        {
        }

        public static void Uninit()
        {
            TLogger.instance.Uninit();
        }
    }
}
