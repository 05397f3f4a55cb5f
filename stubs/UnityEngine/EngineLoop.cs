// Stand-in of the Unity engine (UnityEngine.dll): the frame loop behind the scenes
// (messages by name, activation, coroutines, Invoke, deferred Destroy, level loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();

        class InvokeEntry { public MonoBehaviour Owner; public string Name; public float Due; }

        // ---- hierarchy ----
        internal static void Collect(GameObject go, List<GameObject> into, bool activeOnly)
        {
            if (go.m_Dead || (activeOnly && !go.activeInHierarchy)) return;
            into.Add(go);
            foreach (var c in go.transform.m_Children) Collect(c.m_GameObject, into, activeOnly);
        }

        internal static List<GameObject> ActiveGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in Roots) Collect(r.m_GameObject, list, true);
            return list;
        }

        // ---- messages by name ----
        internal static MethodInfo FindMethod(Type type, string name, bool oneArgOk)
        {
            var key = (type, name, oneArgOk);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (m.GetParameters().Length == 0 || (oneArgOk && m.GetParameters().Length == 1))) { found = m; break; }
            s_Methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name) { return Call(mb, FindMethod(mb.GetType(), name, false), null); }

        static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(mb, null);
                if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                var ev = arg as AnimationEvent; // an animation event gives a function that takes a number, a string or an object that parameter
                Type pt = ps[0].ParameterType;
                if (ev != null && !pt.IsInstanceOfType(ev))
                    arg = pt == typeof(float) ? ev.floatParameter : pt == typeof(int) ? ev.intParameter : pt == typeof(string) ? (object)ev.stringParameter : ev.objectReferenceParameter;
                return m.Invoke(mb, new[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // Not delivered to inactive objects, as in the engine.
        internal static bool Send(GameObject go, string name, object arg, bool require)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Dead) continue;
                var m = FindMethod(mb.GetType(), name, true);
                if (m == null) continue;
                any = true;
                Call(mb, m, arg);
            }
            if (require && !any) Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---- activation ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Dead && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go, list, true);
            foreach (var g in list)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Dead && g.activeInHierarchy) Wake(mb);
                }
        }

        internal static void Deactivate(GameObject go)
        {
            var list = new List<GameObject>();
            CollectWasActive(go, list);
            foreach (var g in list)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    StopCoroutines(mb, null);
                    Disable(mb);
                }
        }

        static void CollectWasActive(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transform.m_Children)
                if (c.m_GameObject.m_ActiveSelf) CollectWasActive(c.m_GameObject, into);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Enabled && mb.m_GameObject.activeInHierarchy) Wake(mb);
            else if (!mb.m_Enabled) Disable(mb);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj) { s_ToDestroy.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Dead) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                var list = new List<GameObject>();
                Collect(go, list, false);
                var t = go.transform;
                if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else Roots.Remove(t);
                foreach (var g in list)
                {
                    foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
                    g.m_Dead = true;
                }
            }
            else if (comp is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (comp != null) { DestroyComponent(comp); comp.m_GameObject.m_Components.Remove(comp); }
            else obj.m_Dead = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Dead) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, null);
                Disable(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
            }
            c.m_Dead = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Name = name };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; break; }
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; break; }
                if (co.m_Done) break;
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
                co.m_Wait = y;
                co.m_Frame = Time.frameCount;
                var w = y as WaitForSeconds;
                co.m_Until = w != null ? Time.time + w.m_Seconds : 0f;
                break;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.m_Frame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_Until;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && !co.m_Owner.m_Dead && Ready(co, endOfFrame)) Advance(co);
            s_Coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Dead);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in s_Coroutines)
                if (co.m_Owner == (object)owner && (name == null || co.m_Name == name)) co.m_Done = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Name = name, Due = Time.time + time });
        }

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.Owner.m_Dead) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.Due) continue;
                s_Invokes.Remove(e);
                var m = FindMethod(e.Owner.GetType(), e.Name, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called.");
                else Call(e.Owner, m, null);
            }
        }

        // ---- one frame ----
        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.Down.Clear(); Input.Down.UnionWith(Input.Pressed); Input.Pressed.Clear();
            Application.RunLoads();
            foreach (var mb in Behaviours.ToArray())
                if (!mb.m_Started && mb.m_EnableCalled && !mb.m_Dead)
                {
                    mb.m_Started = true;
                    var r = Call(mb, "Start") as IEnumerator;
                    if (r != null) StartCoroutine(mb, r, "Start");
                }
            // No FixedUpdate is ever sent and fixedDeltaTime is only stored, whereas Unity calls
            // FixedUpdate zero or more times a frame, at that fixed step, before Update.
            Each("Update");
            RunInvokes();
            RunCoroutines(false);
            Animator.StepAll();
            Each("LateUpdate");
            EngineHost.GuiLabels.Clear();
            // OnGUI is called once a frame here, whereas Unity calls it once for each GUI event,
            // which means at least a layout pass and a repaint pass in a frame.
            Each("OnGUI");
            RunCoroutines(true);
            // What an OnDestroy destroys goes in the same frame.
            while (s_ToDestroy.Count > 0)
            {
                var batch = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Behaviours.RemoveAll(b => b.m_Dead);
            Application.EndFrame();
        }

        static void Each(string message)
        {
            foreach (var mb in Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableCalled && !mb.m_Dead) Call(mb, message);
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (var mb in Behaviours.ToArray())
                if (!mb.m_Dead && mb.m_Awoken) { var m = FindMethod(mb.GetType(), message, arg != null); if (m != null) Call(mb, m, arg); }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Time
    {
        static readonly object s_Lock = new object();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        // Seconds of frames run so far (the host steps with the real elapsed time), not scaled.
        public static float realtimeSinceStartup { get { lock (s_Lock) return unscaledTime; } }

        internal static void Advance(float dt)
        {
            lock (s_Lock)
            {
                frameCount++;
                unscaledDeltaTime = dt;
                unscaledTime += dt;
                deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
                time += deltaTime;
            }
        }
    }
}
