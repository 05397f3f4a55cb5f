// Stand-in of the Unity engine: AnimationCurve (Hermite between keys, clamped outside them), Keyframe and Gradient.
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            System.Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); System.Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public int length { get { return m_Keys.Length; } }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Colours and alphas blend linearly between their keys, and hold their end values outside them.
    [System.Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys == null ? 0 : colorKeys.Length;
            if (n > 0)
            {
                c = colorKeys[n - 1].color;
                if (time <= colorKeys[0].time) c = colorKeys[0].color;
                else
                    for (int i = 1; i < n; i++)
                        if (time <= colorKeys[i].time)
                        {
                            float dt = colorKeys[i].time - colorKeys[i - 1].time;
                            c = Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, dt > 0f ? (time - colorKeys[i - 1].time) / dt : 1f);
                            break;
                        }
            }
            n = alphaKeys == null ? 0 : alphaKeys.Length;
            if (n > 0)
            {
                c.a = alphaKeys[n - 1].alpha;
                if (time <= alphaKeys[0].time) c.a = alphaKeys[0].alpha;
                else
                    for (int i = 1; i < n; i++)
                        if (time <= alphaKeys[i].time)
                        {
                            float dt = alphaKeys[i].time - alphaKeys[i - 1].time;
                            c.a = Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, dt > 0f ? (time - alphaKeys[i - 1].time) / dt : 1f);
                            break;
                        }
            }
            return c;
        }
    }
}
