using System;
using UnityEngine;

/// <summary>
/// 日志开关：EnableLog 关闭时只输出错误
/// </summary>
public static class Debuger
{
    /// <summary>
    /// When false, Log and LogWarning print nothing.
    /// </summary>
    public static bool EnableLog = true;

    public static void Log(object message)
    {
        if (EnableLog)
            Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        if (EnableLog)
            Debug.LogWarning(message);
    }

    /// <summary>
    /// Errors ignore EnableLog, so they are always written.
    /// </summary>
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}
