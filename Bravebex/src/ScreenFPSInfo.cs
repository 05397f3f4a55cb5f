/*
 * Measures frame rate for reporting. Update counts frames and, every half second of real time,
 * turns the count into an fps sample. It also tracks the highest sample and the lowest sample
 * above 10, together with the scene level name and distance where that low occurred. Start stores
 * the static instance and the start time and frame used for the running average, and
 * OnApplicationPause moves that start time forward by the paused span.
 */
using UnityEngine;

public class ScreenFPSInfo : MonoBehaviour
{
    public static ScreenFPSInfo Instance;
    private int m_MaxFps;
    /// <summary>
    /// Starts at 999 so the first qualifying sample replaces it; it stays 999 if no sample above 10
    /// ever occurs.
    /// </summary>
    private int m_MinFps = 999;
    private int m_Frames;
    /// <summary>
    /// m_LastInterval starts at 0, so the first sample spans everything from application startup.
    /// </summary>
    private float m_UpdateInterval = 0.5F;
    private int m_Fps;
    private int m_StartFrame;
    private float m_StartTime;
    private float m_LastInterval;

    private string m_MinFpsName = string.Empty;
    private float m_MinFpsKm = 0;

    private float m_PauseTime;

    private void Start() {
        Instance = this;
        m_StartTime = Time.realtimeSinceStartup;
        m_StartFrame = Time.frameCount;
    }

    private void Update() {
        ++m_Frames;
        if (Time.realtimeSinceStartup > m_LastInterval + m_UpdateInterval) {
            // For example, 31 frames over 0.52 s gives (int)59.6 = 59.
            m_Fps = (int)(m_Frames / (Time.realtimeSinceStartup - m_LastInterval));
            m_Frames = 0;
            m_LastInterval = Time.realtimeSinceStartup;
        }

        // Compared every frame, but m_Fps only changes when a new sample is taken.
        if (m_MaxFps < m_Fps) {
            m_MaxFps = m_Fps;
        }

        // Samples of 10 or less never become the minimum.
        if (m_MinFps > m_Fps && m_Fps > 10) {
            m_MinFps = m_Fps;
            m_MinFpsName = SceneManager.Instance.m_SceneLevel.name;
            m_MinFpsKm = SceneManager.Instance.m_GlobalDistance;
        }
    }
    #region 提供外部访问接口
    
    public int GetScreenHeight(){ return  Screen.height;}
    public int GetScreenWidth(){ return Screen.width;}
    public int GetMaxFps() { return m_MaxFps;}
    public int GetMinFps() { return m_MinFps;}
    /// <summary>
    /// Frames since Start divided by the real time since Start minus paused time; the divisor is
    /// floored at 0.1 s.
    /// </summary>
    public int GetAvgFps() { return (int)((Time.frameCount - m_StartFrame) / Mathf.Max(Time.realtimeSinceStartup - m_StartTime, 0.1f));}
    public int GetQualityLevel() { return QualitySettings.GetQualityLevel();}
    public string GetMinFpsSceen() { return m_MinFpsName; }
    public float GetMinFpsKm() { return m_MinFpsKm; }
    #endregion
    private void OnApplicationPause(bool pause)
    {
        if(!pause)
        {
            // Adding the pause length to the start time removes that span from the average's
            // divisor.
            m_StartTime += Time.realtimeSinceStartup - m_PauseTime;
            m_Frames=0;
        }
        else
        {
            m_PauseTime = Time.realtimeSinceStartup;
        }
    }
}
