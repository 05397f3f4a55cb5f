/*
 * Plays one-shot sounds, narration and looping audio through one scene-wide instance and a pool of
 * AudioSource objects. The static entry points check the instance and the clip, then call the Do
 * methods. These take a source via RequireFromPool and record it as an AudioState. Update drives
 * fades on looping sources and returns sources to the pool when a fade-out ends or a one-shot
 * outlives its clip. Per-clip last-play times in m_Keys limit how often a clip can retrigger, and
 * a mute counter pauses the AudioListener while it is above zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AudioItem
{
    public AudioClip clip;
    public float volume = 1.0f;
    /// <summary>
    /// Seconds that must pass between accepted DoPlayOnce calls for the same clip; loops do not
    /// check it.
    /// </summary>
    public float minInterval = 0.1f;
    /// <summary>
    /// Lower (x) and upper (y) bounds of a random pitch for one-shots; the default (1, 1) keeps
    /// pitch at 1.
    /// </summary>
    public Vector2 pitchRandom = Vector2.one;
}

// Sound centered
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by AudioClip rather than AudioItem, so two items that share a clip share one interval
    /// limit.
    /// </summary>
    struct AudioKey
    {
        public AudioClip key;
        public float lastTime;
    };
    /// <summary>
    /// A value type, so every edit is made on a copy and must be written back into
    /// m_ActiveAudioSources, as Update and the stop methods do.
    /// </summary>
    struct AudioState
    {
        public AudioSource audio;
        public float stateTime;
        public float length;
        public bool isFadingIn;
        public bool isFadingOut;
        public bool isBGM;
        public float fadeTime;
        public float fadeOutStartVolume;
        public AudioItem item;
    }

    List<AudioKey> m_Keys;
    List<AudioSource> m_PooledAudioSources;
    List<AudioState> m_ActiveAudioSources;
    int m_MuteCounter;
    AudioSource m_LastNarrator;

    /// <summary>
    /// Set by the latest Awake; the static methods do nothing while it is null or disabled.
    /// </summary>
    static SoundManager Instance = null;

    void Awake()
    {
        m_Keys = new List<AudioKey>();
        m_ActiveAudioSources = new List<AudioState>();
        m_PooledAudioSources = new List<AudioSource>();
        m_MuteCounter = 0;
        // Starts with 16 sources; RequireFromPool adds 4 more whenever the pool runs empty.
        AddPool(16);

        Instance = this;
    }

    void Update()
    {
        // i advances only when the entry stays; after RemoveAt the next entry has shifted into
        // slot i.
        for(int i = 0; i < m_ActiveAudioSources.Count; )
        {
            AudioState state = m_ActiveAudioSources[i];
            if(state.audio.loop)
            {
                if(state.isFadingIn)
                {
                    // A fadeTime of 0 never enters this branch, so there is no division by zero
                    // and the volume jumps to full. Example: with fadeTime 0.2 and item volume
                    // 0.8, at 0.1 s k is 0.5 and the volume is 0.4.
                    if(Time.realtimeSinceStartup - state.stateTime < state.fadeTime)
                    {
                        float k = (Time.realtimeSinceStartup - state.stateTime) / state.fadeTime;
                        state.audio.volume = state.item.volume * k;
                    }
                    else
                    {
                        state.audio.volume = state.item.volume;
                        state.isFadingIn = false;
                    }
                    m_ActiveAudioSources[i] = state;
                    ++i;
                }
                else if(state.isFadingOut)
                {
                    if(Time.realtimeSinceStartup - state.stateTime < state.fadeTime)
                    {
                        // Fades down from the volume captured when the stop began, so a loop
                        // stopped halfway through its fade-in does not jump up first.
                        float k = 1f - (Time.realtimeSinceStartup - state.stateTime) / state.fadeTime;
                        state.audio.volume = state.fadeOutStartVolume * k;
                        m_ActiveAudioSources[i] = state;
                        ++i;
                    }
                    else
                    {
                        // A finished fade-out sends the source back to the pool; i is not advanced
                        // because RemoveAt shifts the list.
                        state.audio.volume = 0f;
                        state.isFadingOut = false;
                        state.audio.clip = null;
                        state.audio.gameObject.SetActive(false);
                        m_PooledAudioSources.Add(state.audio);
                        m_ActiveAudioSources.RemoveAt(i);
                    }
                }
                else
                {
                    ++i;
                }
            }
            else if(Time.realtimeSinceStartup - state.stateTime > state.length + 1f) // unstopped
            {
                // One-shots are reclaimed one second after their clip length, timed in real time
                // so the time scale does not stretch the wait.
                state.audio.clip = null;
                state.audio.gameObject.SetActive(false);
                m_PooledAudioSources.Add(state.audio);
                m_ActiveAudioSources.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    void DoPlayNarrator(AudioItem clip)
    {
        // Only one narrator line plays at a time, and a new one cuts off the previous line. If
        // DoPlayOnce drops a too-early play, m_LastNarrator becomes null.
        if (m_LastNarrator != null)
        {
            m_LastNarrator.Stop();
        }
        m_LastNarrator = DoPlayOnce(clip);
    }

    AudioSource DoPlayOnce(AudioItem clip)
    {
        int key = FindKey(clip);
        AudioKey audioKey = m_Keys[key];
        // A play within minInterval of the last accepted play of the same clip is dropped and
        // returns null without taking a source.
        if(Time.realtimeSinceStartup - audioKey.lastTime > clip.minInterval)
        {
            audioKey.lastTime = Time.realtimeSinceStartup;
            m_Keys[key] = audioKey;
            AudioSource audio = RequireFromPool(clip, false, 0f);
            // The source stays at volume 1, and the item's volume is applied through PlayOneShot's
            // scale instead.
            audio.volume = 1f;
            audio.pitch = UnityEngine.Random.Range(clip.pitchRandom.x, clip.pitchRandom.y);
            audio.PlayOneShot(clip.clip, clip.volume);
            return audio;
        }
        return null;
    }
    void DoPlayLoop(AudioItem clip, float fadeTime, bool isBGM = false)
    {
        // RequireFromPool marks loop states as fading in, so Update ramps this volume up from 0
        // over fadeTime.
        AudioSource audio = RequireFromPool(clip, true, fadeTime, isBGM);
        audio.clip = clip.clip;
        audio.volume = 0f;
        audio.Play();
    }
    void DoStopLoop(AudioItem clip, float fadeTime)
    {
        for(int i = 0; i < m_ActiveAudioSources.Count; ++i)
        {
            // Matches by AudioItem reference and fades out only the first match not already fading out.
            if(m_ActiveAudioSources[i].item == clip && !m_ActiveAudioSources[i].isFadingOut)
            {
                AudioState state = m_ActiveAudioSources[i];
                state.isFadingIn = false;
                state.isFadingOut = true;
                state.stateTime = Time.realtimeSinceStartup;
                state.fadeTime = fadeTime;
                state.fadeOutStartVolume = state.audio.volume;
                m_ActiveAudioSources[i] = state;
                break;
            }
        }
    }

    /// <summary>
    /// Marks every non-BGM state as fading out, looping or not. Update runs fades only for looping
    /// sources, so one-shots still end on their length timer.
    /// </summary>
    void DoStopAllLoopButBGM(float fadeTime)
    {
        for (int i = 0; i < m_ActiveAudioSources.Count; ++i)
        {
            var source = m_ActiveAudioSources[i];
            if (source.isBGM) continue;
            source.isFadingIn = false;
            source.isFadingOut = true;
            source.stateTime = Time.realtimeSinceStartup;
            source.fadeTime = fadeTime;
            source.fadeOutStartVolume = source.audio.volume;
            m_ActiveAudioSources[i] = source;
        }
    }

    /// <summary>
    /// Linear search by clip; an unknown clip gets a new entry, and its index is returned.
    /// </summary>
    int FindKey(AudioItem clip)
    {
        int count = m_Keys.Count;
        for(int i = 0; i < count; ++i)
        {
            if(m_Keys[i].key == clip.clip)
            {
                return i;
            }
        }
        AudioKey newKey = new AudioKey();
        newKey.key = clip.clip;
        // Makes the first play always pass the interval check; for example, at 5 s the gap is 5 -
        // (-1000) = 1005, which exceeds 0.1.
        newKey.lastTime = -1000;
        m_Keys.Add(newKey);
        return m_Keys.Count - 1;
    }

    void AddPool(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject audioinst = new GameObject("audio");
            audioinst.SetActive(false);
            // Pooled objects live under the manager and stay inactive until they are taken.
            audioinst.transform.parent = transform;
            AudioSource source = audioinst.AddComponent<AudioSource>();
            // Stops a source from playing by itself when its object is activated from the pool.
            source.playOnAwake = false;
            m_PooledAudioSources.Add(source);
        }
    }

    AudioSource RequireFromPool(AudioItem item, bool loop, float fadeTime, bool isBGM = false)
    {
        if (m_PooledAudioSources.Count > 0)
        {
            // Takes from the front while returns go to the back, so the pool works as a queue.
            AudioSource source = m_PooledAudioSources[0];
            m_PooledAudioSources.RemoveAt(0);
            source.gameObject.SetActive(true);
            source.loop = loop;
            AudioState state = new AudioState();
            state.audio = source;
            state.stateTime = Time.realtimeSinceStartup;
            // Stored for the one-shot reclaim timer in Update.
            state.length = item.clip.length;
            state.item = item;
            state.isFadingIn = loop;
            state.isFadingOut = false;
            state.isBGM = isBGM;
            state.fadeTime = fadeTime;
            m_ActiveAudioSources.Add(state);
            return source;
        }
        else
        {
            // The recursive call happens only once, because AddPool(4) leaves the pool non-empty.
            AddPool(4);
            return RequireFromPool(item, loop, fadeTime, isBGM);
        }
    }


    // Static methods

    public static void PlayNarrator(AudioItem clip)
    {
        if (Instance != null && Instance.enabled && clip != null && clip.clip != null)
        {
            Instance.DoPlayNarrator(clip);
        }
    }
    public static void PlayOnce(AudioItem clip)
    {
        if(Instance != null && Instance.enabled && clip != null && clip.clip != null)
        {
			Instance.DoPlayOnce(clip);
        }
    }
    public static void PlayLoop(AudioItem clip, float fadeTime, bool isBGM = false)
    {
        if(Instance != null && Instance.enabled && clip != null && clip.clip != null)
        {
            Instance.DoPlayLoop(clip, fadeTime, isBGM);
        }
    }
    public static void StopLoop(AudioItem clip, float fadeTime)
    {
        if(Instance != null && Instance.enabled && clip != null && clip.clip != null)
        {
            Instance.DoStopLoop(clip, fadeTime);
        }
    }

    /// <summary>
    /// Needs no clip, so only the instance and its enabled flag are checked.
    /// </summary>
    public static void StopAllLoopButBGM(float fadeTime)
    {
        if (Instance != null && Instance.enabled)
        {
            Instance.DoStopAllLoopButBGM(fadeTime);
        }
    }

    public static void Enable(bool enable)
    {
        if(Instance != null)
        {
            // Disabling the component also stops its Update, so running fades and pool returns
            // pause until it is enabled again.
            Instance.enabled = enable;
        }
    }
    public static void IncrementMuteCounter()
    {
        if (Instance != null)
        {
            // Counts nested requests: going 0→1 pauses, 1→2 stays paused, 2→1 stays paused, and
            // only 1→0 resumes.
            if(++Instance.m_MuteCounter > 0)
            {
                AudioListener.pause = true;
            }
        }
    }
    public static void DecrementMuteCounter()
    {
        if(Instance != null)
        {
            if(--Instance.m_MuteCounter <= 0)
            {
                AudioListener.pause = false;
            }
        }
    }
}
