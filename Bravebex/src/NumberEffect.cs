/*
 * Counts a UILabel up from zero to a target number. Awake takes the label's current text as the
 * target. SetNum shows placeholder text for numbers above the threshold, or shows small numbers at
 * once and finishes. Animate starts the count-up, which runs on unscaled time after m_Delay. Audio
 * plays during counting, and the OnFinished delegates run at the end.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class NumberEffect : MonoBehaviour
{
    public float m_MaxDurationTime = 1.0f;
    public float m_NumPerSecond = 10;
    public float m_Delay = 0;
    public float m_MinNumThreshold = 10;
    public string m_ZeroText = "计算中";
    public bool m_AnimateOnStart = false;
    public List<EventDelegate> OnFinished;

    private UILabel m_Label;
    private float m_CurrentNum = 0;
    private int m_TargetNum = 0;
    private float m_Speed = 0;
    private float m_StartTime;
    private bool m_Animating = false;

    void Awake()
    {
        m_Label = GetComponent<UILabel>();
        m_Animating = false;
        SetNum(ParseLable());
    }

    void Start()
    {
        if (m_AnimateOnStart)
        {
            Animate();
        }
    }

    void Update()
    {
        if (m_Animating && Time.unscaledTime - m_StartTime > m_Delay)
        {
            // Uses the legacy audio component property; counting works without one.
            if (audio != null && !audio.isPlaying)
            {
                audio.Play();
            }
            m_CurrentNum += m_Speed * Time.unscaledDeltaTime;
            int num = (int)m_CurrentNum;
            // The last step is clamped to the target so the label never overshoots.
            if (num >= m_TargetNum)
            {
                m_Animating = false;
                num = m_TargetNum;
                DoFinish();
            }
            m_Label.text = num.ToString();
        }
    }

    int ParseLable()
    {
        int num;
        if (!int.TryParse(m_Label.text, out num))
        {
            num = 0;
        }
        return num;
    }

    void DoFinish()
    {
        if (audio != null)
        {
            audio.Stop();
        }
        EventDelegate.Execute(OnFinished);
    }

    public void SetNum(int num)
    {
        // With threshold 10, a target of 8 is shown and finished at once, while 250 shows the
        // placeholder until Animate runs.
        if (num > m_MinNumThreshold)
        {
            m_TargetNum = num;
            m_Label.text = m_ZeroText;
        }
        else
        {
            m_TargetNum = num;
            m_Label.text = num.ToString();
            DoFinish();
        }
    }

    public int GetNum()
    {
        return m_TargetNum;
    }

    public void Animate()
    {
        m_Animating = true;
        m_CurrentNum = 0;
        m_StartTime = Time.unscaledTime + m_Delay;
        // Counts at m_NumPerSecond at least, or faster to finish within m_MaxDurationTime: target
        // 500 over 1 second gives 500 per second, while target 5 uses 10.
        m_Speed = Mathf.Max(m_NumPerSecond, (m_TargetNum - m_CurrentNum) / m_MaxDurationTime);
    }

    public void ForceFinish()
    {
        var num = ParseLable();
        // Finishes only if the label is not already at the target, so OnFinished is not raised
        // again.
        if (num != m_TargetNum)
        {
            m_Animating = false;
            m_Label.text = m_TargetNum.ToString();
            DoFinish();
        }
    }

    public bool IsAnimating()
    {
        return m_Animating;
    }
}
