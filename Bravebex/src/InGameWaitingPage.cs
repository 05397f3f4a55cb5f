/*
 * Blocking wait overlay that polls for completion each frame and turns on a dimmer after a delay.
 * It has two modes: a custom IsDone check with DoneCallback, or a network operation with
 * NetOpCallback. The page deactivates itself before calling back, so the callback may show it
 * again.
 */
using UnityEngine;

public class InGameWaitingPage : MonoBehaviour
{
    public delegate bool IsDoneDelegate();
    public delegate void OnDone();
    public delegate void OnNetOpDone(IxvaZo.IOperation op);

    public GameObject m_Dimmer;
    public float m_DimmerStartDelay;

    public IsDoneDelegate IsDone;
    public OnDone DoneCallback;
    public IxvaZo.IOperation NetOp;
    public OnNetOpDone NetOpCallback;

    private float m_EnterTime;

    void Start()
    {
        // Unscaled time keeps the dimmer delay independent of Time.timeScale.
        m_EnterTime = Time.unscaledTime;
        m_Dimmer.SetActive(false);
    }

    void Update()
    {
        // When IsDone is set it takes precedence and NetOp is ignored.
        if (IsDone != null)
        {
            if (IsDone())
            {
                gameObject.SetActive(false);
                if (DoneCallback != null)
                {
                    DoneCallback();
                }
            }
        }
        else
        {
            if (NetOp != null)
            {
                if (NetOp.IsDone())
                {
                    gameObject.SetActive(false);
                    if (NetOpCallback != null)
                    {
                        NetOpCallback(NetOp);
                    }
                }
            }
        }

        // dimmer
        if (Time.unscaledTime - m_EnterTime > m_DimmerStartDelay)
        {
            m_Dimmer.SetActive(true);
        }
    }
}
