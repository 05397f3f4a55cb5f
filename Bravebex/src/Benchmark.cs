/*
 * Measures the frame rate once on Android to pick the graphics level, and saves the result so
 * later launches skip the measurement. Start decides whether to run it. Update waits m_Delay
 * unscaled seconds, then freezes game time and counts frames for m_Duration real seconds. When
 * that ends, it saves the rounded FPS as the score, enables best graphics if the score reaches
 * m_HighScore, hides m_Root and restores the time scale. The static Score property exposes the
 * result to other code.
 */
using UnityEngine;

public class Benchmark : MonoBehaviour
{
    public GameObject m_Root;
    public float m_Delay = 0.5f;
    public float m_Duration = 1f;
    public float m_HighScore = 35f;

    private float m_StarTime;
    private float m_BenchmarkTime;
    private bool m_Enable;
    private bool m_BenchmarkStarted;
    private int m_FrameCounter;
    private static string m_Score;
    private const string cScoreKey = "BenchmarkScore_V1";

    void Start()
    {
        // Off Android, or once a score is saved, the measurement is skipped and the saved score is
        // reported, or "NA" if there is none.
        if (Application.platform != RuntimePlatform.Android || PlayerPrefs.HasKey(cScoreKey))
        {
            m_Enable = false;
            m_Root.SetActive(false);
            m_Score = PlayerPrefs.GetString(cScoreKey, "NA");
        }
        else
        {
            m_Score = "0";
            m_Enable = true;
            m_Root.SetActive(true);
        }

        m_BenchmarkStarted = false;
        m_FrameCounter = 0;

        m_StarTime = Time.unscaledTime;
        m_BenchmarkTime = 0f;
    }

    void Update()
    {
        if (m_Enable)
        {
            if (m_BenchmarkStarted)
            {
                float delta = Time.realtimeSinceStartup - m_BenchmarkTime;

                if (delta > m_Duration)
                {
                    // The counted frames are divided by the real time elapsed. For example, 40
                    // frames in 1.1 s gives about 36, which passes the default threshold of 35.
                    float fps = m_FrameCounter / delta;

                    m_Score = fps.ToString("F0");
                    Debuger.Log("Benchmark:" + m_Score);
                    PlayerPrefs.SetString(cScoreKey, m_Score);

                    IxvaZo.SystemSetting.Ins.SetBestGraphics(fps >= m_HighScore);

                    m_Root.SetActive(false);
                    m_Enable = false;
                    Time.timeScale = 1;
                }
                else
                {
                    m_FrameCounter++;
                }
            }
            else
            {
                if (Time.unscaledTime - m_StarTime > m_Delay)
                {
                    m_BenchmarkStarted = true;
                    m_BenchmarkTime = Time.realtimeSinceStartup;
                    m_FrameCounter = 0;
                    // Game time stays frozen while frames are counted; it is set back to 1 once
                    // the score is recorded.
                    Time.timeScale = 0;
                }
            }
        }
    }

    public static string Score
    {
        get
        {
            return m_Score;
        }
    }
}
