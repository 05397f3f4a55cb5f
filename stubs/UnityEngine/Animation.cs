// Stand-in of the Unity engine: Animator and the animation holders. The Animator plays the states of
// a placeholder controller that the host builds (names, tags, clip lengths, transitions, clip events);
// nothing is drawn or posed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        // Stand-in only: the states and transitions of the placeholder controller.
        public readonly List<State> states = new List<State>();
        public readonly List<Transition> transitions = new List<Transition>();

        // Stand-in only: a state of the placeholder controller that the host gives a prefab (the
        // engine reads these from an asset): its name, tag, layer and clip; a looping clip starts over.
        public class State
        {
            public string name, tag;
            public int layer;
            public bool loop;
            public AnimationClip motion;
        }

        // Stand-in only: a transition between two states (from null: from any state) with its conditions.
        public class Transition
        {
            public string from, to;
            public string[] conditions = new string[0];
        }
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private AnimationClipPair[] m_Clips = new AnimationClipPair[0];

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClipPair[] clips
        {
            get
            {
                var copy = new AnimationClipPair[m_Clips.Length];
                for (int i = 0; i < copy.Length; i++) copy[i] = new AnimationClipPair { originalClip = m_Clips[i].originalClip, overrideClip = m_Clips[i].overrideClip };
                return copy;
            }
            set { m_Clips = value ?? new AnimationClipPair[0]; }
        }

        // The clip that plays for the original clip of this name.
        public AnimationClip this[string name]
        {
            get
            {
                foreach (AnimationClipPair p in m_Clips)
                    if (p.originalClip != null && p.originalClip.name == name) return p.overrideClip ?? p.originalClip;
                return null;
            }
            set
            {
                foreach (AnimationClipPair p in m_Clips)
                    if (p.originalClip != null && p.originalClip.name == name) { p.overrideClip = value; return; }
                var original = new AnimationClip();
                original.name = name;
                var list = new List<AnimationClipPair>(m_Clips);
                list.Add(new AnimationClipPair { originalClip = original, overrideClip = value });
                m_Clips = list.ToArray();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly string m_Tag;

        internal AnimatorStateInfo(string name, string tag) { m_Name = name; m_Tag = tag; }

        public bool IsName(string name) { return name == m_Name; }
        public bool IsTag(string tag) { return tag == m_Tag; }
    }

    // Plays the states of its controller (an override controller plays its base controller's
    // states with its clips swapped): each layer starts in its first state, moves on along the
    // first transition whose conditions hold (a trigger is used up), and sends each event of the
    // state's clip, at its time, to the components of its object, as the engine does.
    public class Animator : Behaviour
    {
        internal static readonly List<Animator> s_All = new List<Animator>();

        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private HashSet<string> m_Triggers = new HashSet<string>();
        private Dictionary<int, RuntimeAnimatorController.State> m_States = new Dictionary<int, RuntimeAnimatorController.State>();
        private Dictionary<int, float> m_Times = new Dictionary<int, float>();
        private RuntimeAnimatorController m_Playing;
        private bool m_Off;

        public Animator() { lock (s_All) s_All.Add(this); }

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

        // Moves the value toward the target, reaching it after dampTime.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(name);
            m_Floats[name] = dampTime > 0f ? cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime) : value;
        }

        RuntimeAnimatorController Base
        {
            get
            {
                var c = runtimeAnimatorController;
                var o = c as AnimatorOverrideController;
                return o != null ? o.runtimeAnimatorController : c;
            }
        }

        AnimationClip Clip(RuntimeAnimatorController.State s)
        {
            var o = runtimeAnimatorController as AnimatorOverrideController;
            return o != null && s.motion != null ? o[s.motion.name] ?? s.motion : s.motion;
        }

        // The state now playing on a layer (layer 0 when none is given).
        public void Play(string stateName, int layer = -1)
        {
            Prepare();
            var c = Base;
            RuntimeAnimatorController.State s = c != null ? c.states.Find(x => x.name == stateName && (layer < 0 || x.layer == layer)) : null;
            if (s == null) s = new RuntimeAnimatorController.State { name = stateName, layer = layer < 0 ? 0 : layer };
            Enter(s.layer, s);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Prepare();
            RuntimeAnimatorController.State s;
            return m_States.TryGetValue(layerIndex, out s) ? new AnimatorStateInfo(s.name, s.tag) : new AnimatorStateInfo(null, null);
        }

        // Each layer in its first state, when the controller is first played or changed.
        void Prepare()
        {
            var c = Base;
            if (c == m_Playing) return;
            m_Playing = c;
            m_States.Clear(); m_Times.Clear();
            if (c == null) return;
            foreach (var s in c.states)
                if (!m_States.ContainsKey(s.layer)) Enter(s.layer, s);
        }

        void Enter(int layer, RuntimeAnimatorController.State s) { m_States[layer] = s; m_Times[layer] = 0f; }

        // Plays deltaTime seconds (times speed) of every layer.
        public void Update(float deltaTime)
        {
            Prepare();
            if (m_Playing == null) return;
            foreach (int layer in new List<int>(m_States.Keys))
            {
                if (m_Dead || !gameObject.activeInHierarchy) return;
                Transit(layer);
                Advance(layer, deltaTime * speed);
            }
        }

        // Follows the first transition (from this state, then from any state) whose conditions hold.
        void Transit(int layer)
        {
            RuntimeAnimatorController.State s = m_States[layer];
            var clip = Clip(s);
            bool ended = clip == null || m_Times[layer] >= clip.length;
            foreach (var pass in new[] { s.name, null })
                foreach (var t in m_Playing.transitions)
                {
                    if (t.from != pass || t.to == s.name && pass == null) continue;
                    RuntimeAnimatorController.State to = m_Playing.states.Find(x => x.name == t.to && x.layer == layer);
                    if (to == null || !Holds(t.conditions, ended)) continue;
                    foreach (string c in t.conditions) m_Triggers.Remove(c);
                    Enter(layer, to);
                    return;
                }
        }

        // Conditions: "end" (the clip has played through), "name" (a trigger set or a bool true),
        // "!name" (a bool false), "name>v", "name<v", "name=v" (an int or a float).
        bool Holds(string[] conditions, bool ended)
        {
            foreach (string c in conditions)
            {
                int op = c.IndexOfAny(new[] { '>', '<', '=' });
                bool ok;
                if (c == "end") ok = ended;
                else if (op > 0)
                {
                    string n = c.Substring(0, op);
                    float v = float.Parse(c.Substring(op + 1), System.Globalization.CultureInfo.InvariantCulture);
                    float x = m_Ints.ContainsKey(n) ? GetInteger(n) : GetFloat(n);
                    ok = c[op] == '>' ? x > v : c[op] == '<' ? x < v : x == v;
                }
                else if (c[0] == '!') ok = !GetBool(c.Substring(1));
                else ok = m_Triggers.Contains(c) || GetBool(c);
                if (!ok) return false;
            }
            return true;
        }

        // Moves the layer's time on, sending each event passed (a looping clip starts over).
        void Advance(int layer, float dt)
        {
            RuntimeAnimatorController.State s = m_States[layer];
            var clip = Clip(s);
            if (clip == null) return;
            float from = m_Times[layer], to = from + dt;
            while (true)
            {
                float end = s.loop && clip.length > 0f ? Math.Min(to, clip.length) : to;
                foreach (var e in clip.events)
                    if (e.time >= from && e.time < end && !string.IsNullOrEmpty(e.functionName))
                    {
                        SendMessage(e.functionName, e, SendMessageOptions.RequireReceiver);
                        if (m_Dead || !gameObject.activeInHierarchy || m_States[layer] != s) return;
                    }
                if (!s.loop || clip.length <= 0f || to < clip.length) break;
                to -= clip.length; from = 0f;
            }
            m_Times[layer] = to;
        }

        // The engine's animation step of a frame, after the scripts' Update.
        // An animator switched off and on again starts over in its first states, its triggers unset.
        internal static void StepAll()
        {
            Animator[] all;
            lock (s_All) { s_All.RemoveAll(a => a.m_Dead); all = s_All.ToArray(); }
            foreach (var a in all)
            {
                bool on = !a.m_Dead && a.m_Enabled && a.m_GameObject != null && a.m_GameObject.activeInHierarchy;
                if (on && a.m_Off) { a.m_Playing = null; a.m_Triggers.Clear(); }
                a.m_Off = !on && a.m_Playing != null;
                if (on) a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; } = "";
        public Object objectReferenceParameter { get; set; }
    }
}
