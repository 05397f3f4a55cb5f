// Stand-in of the Unity engine (UnityEngine.dll): Resources (from a folder the host sets and
// prefabs it registers), TextAsset, ScriptableObject, AssetBundle (a plain format of its own).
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

    // A bundle in the stand-in's own plain format: "AssetBundle\n", then for each asset its name, a
    // line with its length, and its bytes. A PNG loads as a Texture2D, anything else as a TextAsset;
    // a prefab or other object is never in it.
    public sealed class AssetBundle : Object
    {
        const string Magic = "AssetBundle\n";
        Dictionary<string, byte[]> m_Assets;

        internal AssetBundle() { }

        internal static byte[] Pack(IEnumerable<KeyValuePair<string, byte[]>> assets)
        {
            var s = new MemoryStream();
            byte[] head = Encoding.UTF8.GetBytes(Magic);
            s.Write(head, 0, head.Length);
            foreach (var a in assets)
            {
                head = Encoding.UTF8.GetBytes(a.Key + "\n" + a.Value.Length + "\n");
                s.Write(head, 0, head.Length);
                s.Write(a.Value, 0, a.Value.Length);
            }
            return s.ToArray();
        }

        // The bundle in these bytes; null for anything else.
        internal static AssetBundle FromBytes(byte[] b)
        {
            int at = Magic.Length;
            if (b == null || b.Length < at || Encoding.UTF8.GetString(b, 0, at) != Magic) return null;
            var assets = new Dictionary<string, byte[]>();
            while (at < b.Length)
            {
                string name = Line(b, ref at);
                int length = int.Parse(Line(b, ref at));
                var data = new byte[length];
                Array.Copy(b, at, data, 0, length);
                assets[name] = data;
                at += length;
            }
            return new AssetBundle { m_Assets = assets, name = "AssetBundle" };
        }

        static string Line(byte[] b, ref int at)
        {
            int end = Array.IndexOf(b, (byte)'\n', at);
            string line = Encoding.UTF8.GetString(b, at, end - at);
            at = end + 1;
            return line;
        }

        // An empty file opens as a bundle holding no asset.
        public static AssetBundle CreateFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            byte[] b = File.ReadAllBytes(path);
            return b.Length == 0 ? new AssetBundle() : FromBytes(b);
        }

        public bool Contains(string name) { return m_Assets != null && m_Assets.ContainsKey(name); }
        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            if (!Contains(name)) return null;
            byte[] data = m_Assets[name];
            var texture = type.IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(2, 2) : null;
            if (texture != null && texture.LoadImage(data)) { texture.name = name; return texture; }
            return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(name, data) : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { m_Done = true, m_Progress = 1f, m_Asset = Load(name, type) }; }

        // The bundle's assets can no longer be loaded; those loaded stay.
        public void Unload(bool unloadAllLoadedObjects) { m_Assets = null; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }
}
