/*
 * A confirmation popup with two layouts: a reject view, and a give view with either a QQ or a
 * system sub-view. Show stores the mode and a reject callback, then pops the page up. OnEnterBegin
 * switches the objects for that mode before the base entry runs.
 */
using UnityEngine;

public class FriendKeyConfirmPage : BasePage
{
    public GameObject m_Reject;
    public GameObject m_Give;
    public GameObject m_GiveQQ;
    public GameObject m_GiveSys;

    public static FriendKeyConfirmPage Ins;

    public enum ShowMode
    {
        Reject,
        GiveQQ,
        GiveSys
    }

    private ShowMode m_ShowMode;
    private EventDelegate m_OnReject;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    protected override void OnEnterBegin()
    {
        // The objects are switched before base.OnEnterBegin, so the page enters with the correct
        // layout already showing.
        if (m_ShowMode == ShowMode.Reject)
        {
            m_Reject.SetActive(true);
            m_Give.SetActive(false);
        }
        else
        {
            m_Reject.SetActive(false);
            m_Give.SetActive(true);
            if (m_ShowMode == ShowMode.GiveQQ)
            {
                m_GiveQQ.SetActive(true);
                m_GiveSys.SetActive(false);
            }
            else
            {
                m_GiveQQ.SetActive(false);
                m_GiveSys.SetActive(true);
            }
        }

        base.OnEnterBegin();
    }

    public void Show(ShowMode mode, EventDelegate onReject)
    {
        m_ShowMode = mode;
        m_OnReject = onReject;
        // The popup is opened through the static Ins, not this.
        m_PageManager.PopUp(Ins);
    }

    public void DoCanel()
    {
        m_PageManager.GoBack();
    }

    /// <summary>
    /// Runs the stored callback only when one was given, then closes. Cancel and DoTellTA only
    /// close.
    /// </summary>
    public void DoReject()
    {
        if (m_OnReject != null)
            m_OnReject.Execute();
        m_PageManager.GoBack();
    }

    public void DoTellTA()
    {
        m_PageManager.GoBack();
    }
}
