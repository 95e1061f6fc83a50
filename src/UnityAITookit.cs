/*
 * Routes TsiU logger output to Debuger, mapping warning, error and info channels to matching
 * colors and anything else to Normal. Init sets up the toolkit before adding the listener; Uninit
 * logs before shutting it down.
 */
using UnityEngine;
using TsiU;

public class UnityLogListener : TsiU.TILoggerListener
{
    public void log(string msg, TLogger.LOGGER_CHANNEL channel)
    {
        LogColor c = LogColor.Normal;
        if (channel == TLogger.LOGGER_CHANNEL.WARNING)
            c = LogColor.Warning;
        else if (channel == TLogger.LOGGER_CHANNEL.ERROR)
            c = LogColor.Error;
        else if (channel == TLogger.LOGGER_CHANNEL.INFO)
            c = LogColor.Info;
        Debuger.Log(msg, c);
    }
}

public class UnityAITookit
{
    public static void Init()
    {
        TAIToolkit.Init();
        TSingleton<TLogger>.instance.AddLogListener(new UnityLogListener());
        TLogger.INFO("Unity_AITookit initialization");
    }

    public static void Uninit()
    {
        TLogger.INFO("Unity_AITookit uninitialization");
        TAIToolkit.Uninit();
    }
}
