/*
 * Thin static wrappers that pass a message to Unity's Debug.Log, Debug.LogWarning or
 * Debug.LogError.
 */
using UnityEngine;

namespace FendaTix
{
    public sealed class DataUtilities
    {
        public static void Log(string str)
        {
            Debug.Log(str);
        }
        public static void LogWarning(string str)
        {
            Debug.LogWarning(str);
        }
        public static void LogError(string str)
        {
            Debug.LogError(str);
        }
    }
}
