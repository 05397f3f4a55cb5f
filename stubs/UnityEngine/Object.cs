// Stand-in of the Unity engine (UnityEngine.dll): Object, the base of every engine object,
// with null-on-destroy equality, Instantiate (hierarchy clone with references remapped) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        internal string m_Name = "";
        internal bool m_Dead;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { var c = this as Component; return c != null && (object)c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { var c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.m_Dead, bn = (object)b == null || b.m_Dead;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        // Deferred to the end of the frame, as the engine does.
        public static void Destroy(Object obj)
        {
            if (obj != null) EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset
            // unless that argument is true.
            if (obj != null) EngineLoop.DestroyNow(obj);
        }

        // The root of the object's hierarchy survives Application.LoadLevel.
        public static void DontDestroyOnLoad(Object target)
        {
            var c = target as Component;
            var go = c != null ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.m_Keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in EngineLoop.ActiveGameObjects())
            {
                if (go is T) return (T)(Object)go;
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        // ---- cloning (stand-in only) ----
        static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var srcRoot = comp != null ? comp.gameObject : original as GameObject;
            if (srcRoot == null)
            {
                // A shallow MemberwiseClone, so arrays, lists and other referenced instances stay
                // shared with the original; Unity's Instantiate serializes such an object's fields
                // into fresh instances.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var srcs = new List<GameObject>();
            EngineLoop.Collect(srcRoot, srcs, false);
            foreach (var s in srcs)
            {
                var g = new GameObject(s.m_Name, false);
                g.m_ActiveSelf = s.m_ActiveSelf; g.tag = s.tag; g.layer = s.layer; g.hideFlags = s.hideFlags;
                Transform st = s.transform, dt = g.transform;
                dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
                if (s != srcRoot) { var p = (Transform)map[st.m_Parent]; dt.m_Parent = p; p.m_Children.Add(dt); }
                map[s] = g; map[st] = dt;
                foreach (var c in s.m_Components)
                {
                    if (c is Transform || c.m_Dead) continue;
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.m_GameObject = g; g.m_Components.Add(n);
                    var mb = n as MonoBehaviour; if (mb != null) EngineLoop.Behaviours.Add(mb);
                    map[c] = n;
                }
            }
            foreach (var pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                var sb = pair.Key as Behaviour; if (sb != null) ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            var root = (GameObject)map[srcRoot];
            root.m_Name = srcRoot.m_Name + "(Clone)";
            EngineLoop.Roots.Add(root.transform);
            if (place) { root.transform.m_LocalPosition = position; root.transform.m_LocalRotation = rotation; }
            if (root.m_ActiveSelf) EngineLoop.Activate(root);
            return (Object)map[original];
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    object v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Unchanged) f.SetValue(dst, v);
                }
            }
        }

        static readonly object Unchanged = new object();

        // Serialized values as the engine copies them: engine objects remapped into the clone,
        // arrays, lists and [Serializable] classes and structs copied; other reference types keep the new instance's value.
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            var t = v.GetType();
            if (v is string || t.IsPrimitive || t.IsEnum) return v;
            bool plain = !t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace != null && t.Namespace.StartsWith("System");
            if (t.IsValueType && plain) return v;
            var d = v as Delegate;
            if (d != null)
            {
                // Here a delegate field is copied with each target that lies inside the cloned
                // hierarchy swapped for its clone; Unity does not serialize delegates, so there
                // the clone's field keeps the value its new instance starts with.
                Delegate r = null;
                foreach (var one in d.GetInvocationList())
                    r = Delegate.Combine(r, one.Target != null && map.TryGetValue(one.Target, out m)
                        ? Delegate.CreateDelegate(d.GetType(), m, one.Method) : one);
                return r;
            }
            if (depth > 7) return Unchanged;
            var a = v as Array;
            if (a != null)
            {
                var n = (Array)a.Clone();
                if (a.Rank == 1)
                    for (int i = 0; i < a.Length; i++) n.SetValue(Keep(a.GetValue(i), CopyValue(a.GetValue(i), map, depth + 1)), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(Keep(e, CopyValue(e, map, depth + 1)));
                return l;
            }
            if (!plain)
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(n, Keep(f.GetValue(v), CopyValue(f.GetValue(v), map, depth + 1)));
                return n;
            }
            return Unchanged;
        }

        static object Keep(object original, object copied) { return copied == Unchanged ? original : copied; }
    }
}
