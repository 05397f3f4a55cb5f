/*
 * Shows network delay in a label. While the label is active, it refreshes every m_Interval seconds
 * and colours the text by delay. A click toggles the label, but only in dev mode. The same click
 * switches the NetManager delay update interval between m_Interval and the value captured in
 * Awake.
 */
using UnityEngine;

public class PingButton : MonoBehaviour
{
    public UILabel m_Label;
    public float m_Interval = 1.0f;
    public Color m_BadColor = Color.red;
    public Color m_OKColor = Color.yellow;
    public Color m_GoodColor = Color.green;

    private float m_LastTime;
    private long m_OriginalInterval;

    private void Awake()
    {
        m_OriginalInterval = NetManager.Instance().getDelayUpdateInterval();
    }

    private void Update()
    {

        // An inactive label stops the polling entirely, so the delay is not read while hidden.
        if( m_Label.gameObject.activeSelf && (Time.time - m_LastTime) > m_Interval)
        {
            UpdatePing();
            m_LastTime = Time.time;
        }
    }

    public void OnClick()
    {
        if( RuntimeGlobalVariables.IsDevModeEnable)
        {
            if (m_Label.gameObject.activeSelf)
            {
                m_Label.gameObject.SetActive(false);
                // Restores the interval that was read in Awake.
                NetManager.Instance().setDelayUpdateInterval((long)m_OriginalInterval);
            }
            else
            {
                m_Label.gameObject.SetActive(true);
                // The float interval is truncated by the cast, so 1.0 becomes 1 and 1.5 also
                // becomes 1.
                NetManager.Instance().setDelayUpdateInterval((long)m_Interval);
                UpdatePing();
            }
        }
    }

    private void UpdatePing()
    {
        long delayTime = NetManager.Instance().getDelayTime();
        m_Label.text = delayTime.ToString() + "ms";

        // Example: 150 ms shows as good, 500 ms as OK, and 1000 ms or more as bad.
        if( delayTime < 200)
        {
            m_Label.color = m_GoodColor;
        }
        else if( delayTime < 1000)
        {
            m_Label.color = m_OKColor;
        }
        else
        {
            m_Label.color = m_BadColor;
        }


    }
}
