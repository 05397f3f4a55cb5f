/*
 * Shows unread announcement mails one at a time: entering picks the first unread announcement in
 * MailHub, and Refresh writes its title, its content and a button caption chosen by whether it has
 * reward ids. The button sends a read-or-take request; on success the next unread announcement is
 * shown, or the page goes back when none is left, and on failure HandleCommonException gets the
 * same callback.
 */
using IxvaZo;
using FendaTix;
using UnityEngine;

public class AnnouncementPage : BasePage
{
    public static AnnouncementPage Ins = null;

    public string m_MarkAsRead = "标记已读";
    public string m_TakeAttachement = "收取附件";

    public UILabel m_Title = null;
    public UILabel m_Content = null;
    public UILabel m_ButtonLabel = null;

    protected MailData m_MailAttached = null;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    public override void OnEnter(BasePage.PageEvent p)
    {
        base.OnEnter(p);
        ToNextAnnounement();
        Refresh(null);
    }

    void ToNextAnnounement()
    {
        // Cleared first so it stays null when no unread announcement is found.
        m_MailAttached = null;
        foreach (MailData mail in MailHub.Ins.MailList)
        {
            if (mail.State == MailState.UnRead && mail.Type == MailType.Announcement)
            {
                m_MailAttached = mail;
                break;
            }
        }
    }

    public override void Refresh(BasePage.PageEvent p)
    {
        base.Refresh(p);

        // A mail without reward ids is only marked read; a mail with any offers to take its
        // attachments.
        if (m_MailAttached.RewardId.Count == 0)
        {
            m_ButtonLabel.text = m_MarkAsRead;
        }
        else
        {
            m_ButtonLabel.text = m_TakeAttachement;
        }

        m_Title.text = m_MailAttached.Title;
        m_Content.text = m_MailAttached.Content;
    }

    public void OnButtonClicked()
    {
        QsNetOperation op = new MailData.ReadOrTakeReward(m_MailAttached);
        op.Execute();
        WaitOperation(op, OnReadCallback, true);
    }

    void OnReadCallback(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            ToNextAnnounement();

            if (m_MailAttached == null)
            {
                PageManager.GoBack(null);
            }
            else
            {
                Refresh(null);
            }
        }
        else
        {
            HandleCommonException(op, OnReadCallback);
        }
    }
}
