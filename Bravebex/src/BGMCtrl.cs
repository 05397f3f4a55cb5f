/*
 * Plays one looping music clip, loaded from Resources at m_Path, through an AudioSource it creates
 * on a child object, and exposes the most recently awakened instance as Inst.
 */
using UnityEngine;

public class BGMCtrl : MonoBehaviour
{
    public string m_Path;

    public float m_Volume = 1f;
    private AudioSource m_BGM;
    private static BGMCtrl m_Inst;

    public static BGMCtrl Inst
    {
        get { return m_Inst; }
    }

    // Use this for initialization
    void Awake()
    {
        m_Inst = this;
        GameObject obj = new GameObject("BGM");
        obj.transform.parent = transform;
        m_BGM = obj.AddComponent<AudioSource>();
        m_BGM.loop = true;
        m_BGM.playOnAwake = false;
        m_BGM.volume = m_Volume;
        m_BGM.clip = Resources.Load<AudioClip>(m_Path);
    }

    void Start()
    {
        // Music starts unless the saved "MusicOnOff" string parses as false; with no saved key it
        // plays by default.
        if (PlayerPrefs.HasKey("MusicOnOff"))
        {
            if (bool.Parse(PlayerPrefs.GetString("MusicOnOff")))
                Play();
        }
        else
            Play();
    }

    public void Play()
    {
        m_BGM.Play();
    }

    public void Stop()
    {
        m_BGM.Stop();
    }
}
