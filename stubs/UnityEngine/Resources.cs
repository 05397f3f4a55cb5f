// Stand-in of the Unity engine (UnityEngine.dll): Resources (from a folder the host sets and
// prefabs it registers), TextAsset, ScriptableObject, AssetBundle (a file opens as one holding no asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // A registered asset, else a file of that name (any extension) under the host's folder: text becomes a TextAsset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found;
            if (!Registered.TryGetValue(path, out found) && !s_Loaded.TryGetValue(path + ":" + systemTypeInstance, out found))
            {
                string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
                string file = null;
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                        if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) { file = f; break; }
                if (file == null) return null;
                if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) found = EngineHost.LoadTextAsset(file);
                else if (!systemTypeInstance.IsAbstract && !typeof(Component).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(GameObject))
                {
                    found = (Object)Activator.CreateInstance(systemTypeInstance, true);
                    found.name = Path.GetFileName(path);
                }
                if (found == null) return null;
                s_Loaded[path + ":" + systemTypeInstance] = found;
            }
            var go = found as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            s_Loaded.Clear();
            return new AsyncOperation { m_Done = true, m_Progress = 1f };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }

        public string text
        {
            get
            {
                using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object { }

    // The host supplies no bundle, so none is found and none exists.
    public sealed class AssetBundle : Object
    {
        internal AssetBundle() { }

        public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle() : null; } // a bundle holding no asset

        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { m_Done = true, m_Progress = 1f }; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }
}
