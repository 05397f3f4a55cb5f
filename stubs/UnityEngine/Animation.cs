// Stand-in of the Unity engine: Animator and the animation holders. They keep parameters, states and clips; nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimationClip : Object { }

    public class RuntimeAnimatorController : Object { }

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

    public class Animator : Behaviour
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private HashSet<string> m_Triggers = new HashSet<string>();
        private Dictionary<int, string> m_States = new Dictionary<int, string>();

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

        // The state now playing on a layer (layer 0 when none is given); it has no tag.
        public void Play(string stateName, int layer = -1) { m_States[layer < 0 ? 0 : layer] = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name;
            m_States.TryGetValue(layerIndex, out name);
            return new AnimatorStateInfo(name, null);
        }

        public void Update(float deltaTime) { }
    }

    public class AnimationEvent
    {
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; } = "";
        public Object objectReferenceParameter { get; set; }
    }
}
