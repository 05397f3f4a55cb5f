// Stand-in of the Unity engine (UnityEngine.dll): EngineHost is an addition of the stand-in only.
// The host program sets the data folders, registers the scene builders and prefabs,
// and runs the frames. A builder that creates an object inactive, adds its components, sets their
// fields and then activates it gets Awake after the fields are set, as a loaded scene does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string DataPath = "Data";
        public static string StreamingAssetsPath = "Data/StreamingAssets";
        public static string PersistentDataPath = "Persistent";
        public static string TemporaryCachePath = Path.Combine(Path.GetTempPath(), "engine-standin-cache");
        public static string ResourcesPath = "Data/Resources";
        public static readonly List<string> OpenedURLs = new List<string>();
        public static readonly List<string> PlayedMovies = new List<string>();
        public static bool Quitting { get; internal set; }
        public static readonly List<string> GuiLabels = new List<string>(); // the texts that the last frame's OnGUI drew

        // The key is down (Input.GetKeyDown) for the next frame.
        public static void PressKey(KeyCode key) { Input.Pressed.Add(key); }

        public static void RegisterScene(string name, Action build) { Application.Scenes[name] = build; }

        // Returned by Resources.Load(path); a GameObject prefab is best kept under an inactive, kept root.
        public static void RegisterResource(string path, Object asset) { Resources.Registered[path] = asset; }

        public static GameObject[] RootObjects()
        {
            return EngineLoop.Roots.FindAll(t => !t.m_Dead).ConvertAll(t => t.gameObject).ToArray();
        }

        // A bundle file of the stand-in's format holding these assets by name (what a build's packer makes).
        public static byte[] PackAssetBundle(IEnumerable<KeyValuePair<string, byte[]>> assets) { return AssetBundle.Pack(assets); }

        public static TextAsset LoadTextAsset(string file) { return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)); }

        // A touch on the screen where no control is: the mouse button goes down in the next frame.
        public static void Touch() { Input.s_TouchFrame = Time.frameCount + 1; }

        // One frame: Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, deferred destroys.
        public static void Step(float deltaTime)
        {
            Application.MainThread = Thread.CurrentThread.ManagedThreadId;
            EngineLoop.Frame(deltaTime);
        }
    }
}
