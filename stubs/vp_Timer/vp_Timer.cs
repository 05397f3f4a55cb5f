// Stand-in for the vp_Timer plug-in (vp_Timer.In, Handle, Callback, SetupTheMainObject), written from the
// game's calls: a callback runs once, in the frame loop, after its delay in scaled game time,
// unless its handle was cancelled first.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
    public delegate void Callback();

    /// <summary>Names a scheduled callback; Cancel stops it if it has not run yet (safe from any thread).</summary>
    public class Handle
    {
        internal volatile bool cancelled;

        public void Cancel()
        {
            cancelled = true;
        }
    }

    class Event
    {
        public float due;
        public Callback callback;
        public Handle handle;
    }

    static vp_Timer mainObject;
    static readonly List<Event> events = new List<Event>();

    /// <summary>Creates the object whose Update runs the timers, kept across scene loads.</summary>
    public static void SetupTheMainObject()
    {
        if (mainObject != null) return;
        GameObject go = new GameObject("Timers");
        DontDestroyOnLoad(go);
        mainObject = go.AddComponent<vp_Timer>();
    }

    /// <summary>Runs callback once, delay seconds from now; the handle, if given, can cancel it.</summary>
    public static void In(float delay, Callback callback, Handle handle = null)
    {
        SetupTheMainObject();
        Event e = new Event();
        e.due = Time.time + delay;
        e.callback = callback;
        e.handle = handle;
        if (handle != null) handle.cancelled = false;
        events.Add(e);
    }

    void Update()
    {
        for (int i = 0; i < events.Count; i++)
        {
            Event e = events[i];
            bool cancelled = e.handle != null && e.handle.cancelled;
            if (!cancelled && Time.time < e.due) continue;
            events.RemoveAt(i--);
            if (!cancelled) e.callback();
        }
    }
}
