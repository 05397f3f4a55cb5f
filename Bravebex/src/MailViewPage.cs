/*
 * Shows one mail, its title, body and reward models, and reads it or takes its attachment. Callers
 * set m_MailAttached before the page is entered; OnEnter copies its reward ids and counts into the
 * model list and marks the list dirty. The action button starts a ReadOrTakeReward operation
 * unless a limit or the read state blocks it, and a successful result closes the page.
 */
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;

public class MailViewPage : BasePage
{
	public static MailViewPage Ins;
	public override void Awake()
	{
		base.Awake();
		Ins = this;
	}

	public override void OnEnter(PageEvent p)
	{
		base.OnEnter(p);

		m_ModelList.Reset();
		m_ModelList.HoldPage = this;
		m_ModelList.Models.Clear();
		m_ModelList.Models.AddRange(m_MailAttached.RewardId);
		m_ModelList.Counts.Clear();
		m_ModelList.Counts.AddRange(m_MailAttached.RewardCount);
		m_ModelList.Dirty = true;

		m_Title.text = m_MailAttached.Title;
		m_Content.text = m_MailAttached.Content;
	}

	public UILabel m_Title;
	public UILabel m_Content;
	public UILabel m_ButtonLabel;

	public GameObject m_RewardGo;
	public ModelListCtrl m_ModelList;


	public string m_ReadContentFormat;
	[HideInInspector]
	public MailData m_MailAttached;

	public string m_MarkAsRead = "标记已读";
	public string m_TakeAttachement = "收取附件";

	public string m_KeyNumberExceedLimit = "Key number exceed limit";
	public string m_TakeKeyGiftNumberExceedLimit = "Take key gift number exceed limit";

	/// <summary>
	/// Player mail is blocked when the held keys reach MailHub's limit or today's received keys
	/// reach the daily allowance; any mail already read is blocked too. Tips show in each case and
	/// no operation starts.
	/// </summary>
	public void OnButtonClicked()
	{
		if (m_MailAttached.Type == MailType.PlayerMail)
		{
			if (Player.Ins.Asset.Key.Number >= MailHub.Ins.KeyAcceptNumLimit)
			{
				ShowTips(m_KeyNumberExceedLimit);
				return;
			}
			if (Statistics.Ins.NumKeyReceivedTdy >= MailHub.Ins.KeyAcceptPerDay)
			{
				ShowTips(m_TakeKeyGiftNumberExceedLimit);
				return;
			}
		}
		if (m_MailAttached.State == MailState.Read)
		{
			ShowTips(m_MailHasBeenRead);
			return;
		}
		QsNetOperation op = new MailData.ReadOrTakeReward(m_MailAttached);
		op.Execute();
		WaitOperation(op, ViewMailDone, true);
	}

	public string m_MailHasBeenRead = "Mail has been read";

	public void OnButtonCancel()
	{
		this.PageManager.GoBack(null);
	}

	/// <summary>
	/// On error the common handler gets this callback; on success the page returns to the previous
	/// page.
	/// </summary>
	private void ViewMailDone(IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			this.PageManager.GoBack(null);
		}
		else
		{
			HandleCommonException(op, ViewMailDone);
		}
	}
}
