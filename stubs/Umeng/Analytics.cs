// Stand-in for the Umeng analytics SDK (not the SDK): an analytics service is not rebuilt here,
// so nothing is sent anywhere.
namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
        }

        public static void SetLogEnabled(bool enabled)
        {
        }
    }
}
