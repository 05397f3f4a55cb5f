/*
 * Base UI element with a small state machine. Update calls a virtual hook for the current state.
 * TriggerEnter and TriggerExit run the begin, during and end hooks back to back, then set Active
 * or InActive. In Awake an element finds its enclosing BasePage and QsElementContainer when they
 * were not assigned. Subclasses override the hooks, and QsElementWithTweener spreads them over
 * tween playback.
 */
using UnityEngine;

public class QsElement : MonoBehaviour
{
    public enum State
    {
        Disabled,      // 页面渲染关闭
        InActive,      // 页面激活，页面显示，但不可交互
        Entering,      // 页面进入
        Active,  // 页面激活
        Exiting,       // 页面退出
    }

    [HideInInspector] public QsElementContainer m_ParentContainer;
    [HideInInspector] public BasePage m_PageContainer;
    protected State                 m_State = State.InActive;
    /// <summary>
    /// Reports InActive for any object not active in the hierarchy, whatever m_State holds.
    /// </summary>
    public State Status
    {
        get
        {
            if ( !gameObject.activeInHierarchy )
            {
                return State.InActive;
            }

            return m_State;
        }
    }

    public virtual void Awake()
    {
        // An object that wakes while active in the hierarchy starts as Active; otherwise it keeps
        // the default InActive.
        if ( gameObject.activeInHierarchy )
        {
            m_State = State.Active;
        }

        if ( m_PageContainer == null )
        {
            // GetComponentInParent also searches this object itself, so a container element can
            // find itself here.
            m_PageContainer = GetComponentInParent<BasePage>();
        }

        if ( m_ParentContainer == null )
        {
            m_ParentContainer = GetComponentInParent<QsElementContainer>();
        }
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // Disabled has no hook and falls to the default case.
        switch ( m_State )
        {
            case State.InActive:
                OnInActive();
                break;

            case State.Entering:
                OnEntering();
                break;

            case State.Exiting:
                OnExiting();
                break;

            case State.Active:
                OnUpdate();
                break;
            default:
                break;
        }
    }

    protected virtual void OnInActive()
    {

    }


    protected virtual void OnUpdate()
    {

    }

    protected virtual void OnEnterBegin()
    {
    }

    protected virtual void OnEntering()
    {
    }

    protected virtual void OnEnterEnd()
    {
    }

    protected virtual void OnExitBegin()
    {
    }

    protected virtual void OnExiting()
    {
    }

    protected virtual void OnExitEnd()
    {
    }

    public virtual void TriggerEnter()
    {
        // Inactive objects ignore triggers and keep their state.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        OnEnterBegin();
        OnEntering();
        OnEnterEnd();
        m_State = State.Active;
    }

    public virtual void TriggerExit()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        OnExitBegin();
        OnExiting();
        OnExitEnd();
        m_State = State.InActive;
    }
}
