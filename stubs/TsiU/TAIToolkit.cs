// Stand-in for TsiU (third-party AI toolkit): its start and stop, which here only set up the logger.
namespace TsiU
{
    public static class TAIToolkit
    {
        public static void Init()
        {
            TLogger.instance.Init();
        }

        public static void Uninit()
        {
            TLogger.instance.Uninit();
        }
    }
}
