/*
 * Turns a start, loop and end sound into an on/off toggle. Play sounds the start clip and fades
 * the loop in; Stop sounds the end clip and fades the loop out. The m_Stopped flag makes repeated
 * calls in the same state do nothing.
 */
using UnityEngine;

public class SoundLoop : MonoBehaviour
{
    public AudioItem m_Start;
    public AudioItem m_End;
    public AudioItem m_Loop;
    public float m_FadeIn = 0.2f;
    public float m_FadeOut = 0.2f;
    private bool m_Stopped;
    void Start()
    {
        m_Stopped = true;
    }

    public void Play()
    {
        if(m_Stopped)
        {
            SoundManager.PlayOnce(m_Start);
            SoundManager.PlayLoop(m_Loop, m_FadeIn);
            m_Stopped = false;
        }
    }
    public void Stop()
    {
        if(!m_Stopped)
        {
            SoundManager.PlayOnce(m_End);
            SoundManager.StopLoop(m_Loop, m_FadeOut);
            m_Stopped = true;
        }
    }
}
