/*
 * Shows wave progress for the current scene level. When the level changes, it finds the wave-based
 * layer again and resets the cached pass count. Each frame the bar hides while the mob blood bar
 * container is active. Otherwise it shows for levels with a wave layer, hiding the distance bar,
 * and refreshes only when the pass count changes.
 */
using UnityEngine;

public class WaveBar : MonoBehaviour
{
    public GameObject m_Container;
    public UILabel m_Num;
    public UISlider m_Slider;

    public MobBloodBar m_MobBloodBar;
    public DistanceBar m_DistanceBar;
    
    SceneLevel m_LastSceneLevel;

    SceneLayerWaveBased m_WaveLayer;

    int m_LastWavePassCount;

    void Update()
    {
        //  Wave条
        if (m_LastSceneLevel != SceneManager.Instance.m_SceneLevel)
        {
            m_LastSceneLevel = SceneManager.Instance.m_SceneLevel;

            // Find SceneLayerWaveBased
            m_WaveLayer = Utilities.GetComponentInChildren<SceneLayerWaveBased>(m_LastSceneLevel.gameObject);

            // Set to -1 so the next comparison refreshes the bar, unless the layer's count is
            // itself -1.
            m_LastWavePassCount = -1;
        }

        if (m_MobBloodBar.m_Container.activeSelf)
        {
            m_Container.SetActive(false);
        }
        else if (m_WaveLayer != null)
        {
            m_DistanceBar.gameObject.SetActive(false);

            m_Container.SetActive(true);

            if (m_LastWavePassCount != m_WaveLayer.m_WavePassCount)
            {
                m_LastWavePassCount = m_WaveLayer.m_WavePassCount;

                // Shows the wave in progress: with 2 of 5 waves passed, the value is 3/5 = 0.6 and
                // the label reads 3/5. Once all 5 pass, the value clamps to 1 and the label stays
                // at 5/5.
                float value = Mathf.Clamp01((m_WaveLayer.m_WavePassCount + 1f) / m_WaveLayer.m_TotalWave);

                m_Slider.value = value;
                m_Num.text = Mathf.Min(m_WaveLayer.m_WavePassCount + 1, m_WaveLayer.m_TotalWave).ToString() + "/" + m_WaveLayer.m_TotalWave.ToString();
            }
        }
        else
        {
            m_Container.SetActive(false);
        }
    }
}
