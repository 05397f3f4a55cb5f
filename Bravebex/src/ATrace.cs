using UnityEngine;

/// <summary>
/// Trace log of the battle code. Each line names its channel ("Host", "AI", ...) and goes out
/// through Debuger, so Debuger.EnableLog silences all but the errors.
/// </summary>
public class ATrace : MonoBehaviour
{
    public static void Log(string message)
    {
        Debuger.Log(message);
    }

    public static void Log(string message, string channel)
    {
        Debuger.Log("[" + channel + "] " + message);
    }

    public static void Log(string message, Helper.Debugger.TRACE_TYPE channel)
    {
        Log(message, channel.ToString());
    }

    public static void LogWarning(string message)
    {
        Debuger.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debuger.LogError(message);
    }
}
