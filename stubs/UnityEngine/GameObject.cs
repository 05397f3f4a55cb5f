// Stand-in of the Unity engine (UnityEngine.dll): GameObject, its components, activation and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Keep;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool root)
        {
            m_Name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (root) EngineLoop.Roots.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Dead;
            }
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (now && !was) EngineLoop.Activate(this);
            else if (was && !now) EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.Behaviours.Add(mb);
                if (activeInHierarchy) EngineLoop.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T && !c.m_Dead) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Dead) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T && !c.m_Dead) list.Add((T)(object)c);
            return list.ToArray();
        }

        // Only active objects are searched, as in the engine.
        public T GetComponentInChildren<T>()
        {
            var list = new List<GameObject>();
            EngineLoop.Collect(this, list, true);
            foreach (var go in list)
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<GameObject>();
            EngineLoop.Collect(this, list, !includeInactive);
            var found = new List<T>();
            foreach (var go in list) found.AddRange(go.GetComponents<T>());
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { EngineLoop.Send(this, methodName, null, true); }
        public void SendMessage(string methodName, object value) { EngineLoop.Send(this, methodName, value, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { EngineLoop.Send(this, methodName, null, options != SendMessageOptions.DontRequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineLoop.Send(this, methodName, value, options != SendMessageOptions.DontRequireReceiver); }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, true); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, true); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options != SendMessageOptions.DontRequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, options != SendMessageOptions.DontRequireReceiver); }

        void BroadcastMessage(string methodName, object parameter, bool require)
        {
            var list = new List<GameObject>();
            EngineLoop.Collect(this, list, true);
            bool any = false;
            foreach (var go in list) any |= EngineLoop.Send(go, methodName, parameter, false);
            if (require && !any) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // By name ("Root") or path ("Root/Child/Leaf"); only active objects.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash < 0)
            {
                foreach (var go in EngineLoop.ActiveGameObjects())
                    if (go.m_Name == name) return go;
                return null;
            }
            foreach (var root in EngineLoop.Roots)
            {
                if (root.m_GameObject.m_Dead || root.m_GameObject.m_Name != path.Substring(0, slash)) continue;
                var t = root.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries, whether it was ever defined or not, gives an empty
            // array here; Unity throws for a tag that is not defined.
            var list = new List<GameObject>();
            foreach (var go in EngineLoop.ActiveGameObjects())
                if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unlike Unity, which also adds a collider of the primitive's shape and gives the
            // MeshFilter that shape's mesh, this stub adds no collider and sets no mesh, only a
            // MeshFilter and a MeshRenderer.
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")); // the default material
            return go;
        }
    }
}
