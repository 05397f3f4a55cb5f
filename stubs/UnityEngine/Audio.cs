// Stand-in of the Unity engine: audio. Sources keep their settings and count as playing for the clip's length; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // In seconds; whoever makes the clip sets it.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                return loop || (Time.unscaledTime - m_StartTime) * Mathf.Abs(pitch) < clip.length;
            }
        }

        public void Play() { m_Playing = true; m_StartTime = Time.unscaledTime; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
