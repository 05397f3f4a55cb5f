// Stand-in of the Unity engine (UnityEngine.dll): Application (levels built by the host,
// data folders, log callbacks, quit), AsyncOperation and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Level;
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static readonly object s_Lock = new object();
        static LogCallback s_Log, s_LogThreaded;
        static string s_Pending;
        static readonly List<AsyncOperation> s_Async = new List<AsyncOperation>();
        static bool s_QuitAsked;
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static int MainThread = Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Fixed at WindowsEditor in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
        /// <summary>
        /// Always true here, unlike Unity, where a built player gives false.
        /// </summary>
        public static bool isEditor { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at a local area network here, whereas Unity reports the device's current
        /// reachability.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static string dataPath { get { return Folder(EngineHost.DataPath); } }
        public static string persistentDataPath { get { return Folder(EngineHost.PersistentDataPath); } }
        public static string temporaryCachePath { get { return Folder(EngineHost.TemporaryCachePath); } }
        public static string streamingAssetsPath { get { return Folder(EngineHost.StreamingAssetsPath); } }

        static string Folder(string path)
        {
            var full = Path.GetFullPath(path);
            Directory.CreateDirectory(full);
            return full.Replace('\\', '/').TrimEnd('/');
        }

        public static string loadedLevelName { get; private set; } = "";

        // The level is built at the start of the next frame: what is not kept is destroyed, then the host's builder runs.
        public static void LoadLevel(string name) { s_Pending = name; }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { m_Level = name };
            s_Async.Add(op);
            return op;
        }

        /// <summary>
        /// The URL is only recorded in the host's list, unlike Unity, which hands it to the system
        /// to open.
        /// </summary>
        public static void OpenURL(string url) { lock (s_Lock) EngineHost.OpenedURLs.Add(url); }

        public static void Quit() { s_QuitAsked = true; }

        public static void RegisterLogCallback(LogCallback handler) { lock (s_Lock) s_Log = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { lock (s_Lock) s_LogThreaded = handler; }

        internal static void RunLoads()
        {
            foreach (var op in s_Async.ToArray())
            {
                if (op.m_Progress < 0.9f) { op.m_Progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                s_Async.Remove(op);
                Load(op.m_Level);
                op.m_Progress = 1f;
                op.m_Done = true;
            }
            if (s_Pending != null) { var name = s_Pending; s_Pending = null; Load(name); }
        }

        static void Load(string name)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var root in EngineLoop.Roots.ToArray())
                if (!root.m_GameObject.m_Keep) EngineLoop.DestroyNow(root.m_GameObject);
            loadedLevelName = name;
            build();
        }

        internal static void EndFrame()
        {
            if (!s_QuitAsked || EngineHost.Quitting) return;
            EngineLoop.SendToAll("OnApplicationQuit", null);
            EngineHost.Quitting = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            LogCallback main, threaded;
            lock (s_Lock) { main = s_Log; threaded = s_LogThreaded; }
            if (main == null && threaded == null) return;
            if (stackTrace == null) stackTrace = Environment.StackTrace;
            if (main != null && Thread.CurrentThread.ManagedThreadId == MainThread) main(condition, stackTrace, type);
            if (threaded != null) threaded(condition, stackTrace, type);
        }
    }

    public sealed class Debug
    {
        static readonly object s_Lock = new object();
        [ThreadStatic] static bool t_InCallback;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }

        /// <summary>
        /// Internal in this stub, so game scripts cannot call it, unlike Unity's public
        /// Debug.LogException.
        /// </summary>
        internal static void LogException(Exception e) { Write(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace); }

        static void Write(LogType type, object message, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock) Console.Out.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (type == LogType.Exception || type == LogType.Error ? "\n" + stack : ""));
            if (t_InCallback) return;
            t_InCallback = true;
            try { Application.Log(text, stack, type); }
            catch (Exception) { }
            finally { t_InCallback = false; }
        }
    }
}
