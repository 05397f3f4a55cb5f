// Stand-in of the Unity engine (UnityEngine.dll): Resources (from a folder the host sets and
// prefabs it registers), TextAsset, ScriptableObject, AssetBundle (named assets, no file format).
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

        public byte[] bytes { get { return m_Bytes; } }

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

    public sealed class AssetBundle : Object
    {
        internal static readonly Dictionary<string, AssetBundle> Registered = new Dictionary<string, AssetBundle>();
        internal readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        internal AssetBundle() { }

        // The bundle the host registered for that path, or for its file name.
        internal static AssetBundle Find(string pathOrUrl)
        {
            AssetBundle b;
            if (pathOrUrl != null && (Registered.TryGetValue(pathOrUrl, out b) || Registered.TryGetValue(Path.GetFileName(pathOrUrl), out b)) && !b.m_Dead)
                return b;
            return null;
        }

        public static AssetBundle CreateFromFile(string path) { return Find(path); }

        public bool Contains(string name) { return m_Assets.ContainsKey(name); }

        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            Object o;
            if (!m_Assets.TryGetValue(name, out o)) return null;
            var go = o as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { m_Asset = Load(name, type), m_Done = true, m_Progress = 1f };
        }

        // The stand-in keeps the bundle registered, so it may be opened again; loaded assets stay alive either way.
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
