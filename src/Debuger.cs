using UnityEngine;

public enum LogColor
{
    Normal,
    Info,
    Warning,
    Error,
    red,
    RED,
    boldRed,
    cyan,
    darkYellow,
    green,
    lime,
}

/// <summary>
/// The client's log; warnings and errors go to the engine's warning and error log.
/// </summary>
public static class Debuger
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string msg, LogColor color)
    {
        if (color == LogColor.Error)
        {
            Debug.LogError(msg);
        }
        else if (color == LogColor.Warning)
        {
            Debug.LogWarning(msg);
        }
        else
        {
            Debug.Log(msg);
        }
    }
}
