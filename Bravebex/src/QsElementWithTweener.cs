/*
 * QsElement whose enter and exit play the UITweeners on the same object, ending when the longest
 * tween finishes. TriggerEnter and TriggerExit only record a pending direction and call the begin
 * hook. LateUpdate then plays every tween and sets the last-ending one to call OnEnterEnd or
 * OnExitEnd by name, which moves the state to Active or InActive. A parent can force tweens on or
 * off for the next transition through TweenNextTrigger, and the override is cleared when that
 * transition ends. Without tweeners, or with tweening off, the hooks run at once.
 */
using UnityEngine;

public class QsElementWithTweener : QsElement
{
    enum ETweenTrigger
    {
        None,
        Forward,
        Reverse,
    }
    // 带tween动画事件的QsElement, 来自父容器的动画触发通过TweenNextTrigger设置
    protected bool              m_OverrideTweenEnabled = false;
    /// <summary>
    /// One-shot value used in place of m_TweenEnabled while m_OverrideTweenEnabled is set.
    /// </summary>
    protected bool              m_NextTweenEnabled = false;

    private bool                m_TweenEnabled = true;
    protected bool TweenEnabled
    { 
        get
        {
            if(m_OverrideTweenEnabled)
            {
                return m_NextTweenEnabled;
            }

            return m_TweenEnabled;
        }
        set { m_TweenEnabled = value; }
    }

    private ETweenTrigger       m_TweenTrigger = ETweenTrigger.None;
    protected UITweener[]       m_Tweeners;
    protected UITweener         m_TweenerLastEnd;

    public virtual bool TweenNextTrigger
    {
        set 
        {
            m_OverrideTweenEnabled = true;
            m_NextTweenEnabled = value;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // The tweener ending last, by duration plus delay, gets the finish callback; e.g. of
        // 0.3+0.1 and 0.2+0.5 the second wins at 0.7 s, and ties keep the earlier one. Every
        // tweener is disabled so nothing plays before a trigger.
        m_Tweeners = gameObject.GetComponents<UITweener>();
        if(m_Tweeners != null)
        {
            float maxTime = 0;
            foreach(var tweener in m_Tweeners)
            {
                if((tweener.duration + tweener.delay) > maxTime)
                {
                    maxTime = tweener.duration + tweener.delay;
                    m_TweenerLastEnd = tweener;
                }
                // The finish method named in LateUpdate is called on this object.
                tweener.eventReceiver = gameObject;
                tweener.enabled = false;
            }
        }
    }

    void LateUpdate()
    {
        // 延迟一帧触发动画播放，防止客户端BUG触发动画播放
        if (m_TweenTrigger == ETweenTrigger.Forward)
        {
            // Each tween is played, rewound and played again so it starts from its first frame,
            // wherever it stood before.
            m_TweenerLastEnd.callWhenFinished = "OnEnterEnd";
            foreach(var tweener in m_Tweeners)
            {
                tweener.PlayForward();
				tweener.ResetToBeginning();
				tweener.PlayForward();
            }
        }
        else if(m_TweenTrigger == ETweenTrigger.Reverse)
        {
            m_TweenerLastEnd.callWhenFinished = "OnExitEnd";
			foreach(var tweener in m_Tweeners)
			{
				tweener.PlayReverse();
				tweener.ResetToBeginning();
				tweener.PlayReverse();
			}
        }

        // The pending trigger is consumed, so tweens start once per trigger.
        m_TweenTrigger = ETweenTrigger.None;
    }

    public override void TriggerEnter()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // On the tweened path the state stays Entering; Active comes only from OnEnterEnd when the
        // last tween finishes.
        if( TweenEnabled && m_Tweeners.Length > 0)
        {
            m_TweenTrigger = ETweenTrigger.Forward;
            OnEnterBegin();
        }
        else
        {
            OnEnterBegin();
            OnEntering();
            OnEnterEnd();
            m_State = State.Active;
        }
    }

    public override void TriggerExit()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
            
        if( TweenEnabled && m_Tweeners.Length > 0)
        {
            m_TweenTrigger = ETweenTrigger.Reverse;
            OnExitBegin();
        }
        else
        {
            // Without tweens the exit hooks run at once, and OnExitEnd sets InActive.
            OnExitBegin();
            OnExiting();
            OnExitEnd();
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        m_State = State.Entering;
    }

    protected override void OnEnterEnd()
    {
        base.OnEnterEnd();
        m_State = State.Active;
        // Clears the override so the next transition uses m_TweenEnabled again.
        m_OverrideTweenEnabled = false;
    }

    protected override void OnExitBegin()
    {
        base.OnExitBegin();
        m_State = State.Exiting;
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();
        m_State = State.InActive;
        m_OverrideTweenEnabled = false;
    }
}
