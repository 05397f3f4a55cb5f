/*
 * Renders one mail row in a list and handles its two actions. Start fills the labels from the
 * attached MailData, shows a relative age from GetTimeDesc, and shows only the first reward, if
 * there is one. OnViewMail hands the mail to the shared view page as a popup. OnMarkAsRead runs a
 * read-or-take-reward network operation through the owning page and, once it succeeds, removes and
 * destroys this row.
 */
using IxvaZo;
using FendaTix;
using System;
using UnityEngine;

public class MailItemCtrl : MonoBehaviour{

	public GameObject m_RewardGo;
	public UISprite m_SpriteReword;
	public UISprite m_SpriteRewordFrame;

	public UILabel m_LabelTitle;
	public UILabel m_LabelContent;
	public UILabel m_LabelTimeLeft;
	public UILabel m_LabelCount;

	public string m_InHour;
	public string m_Today;
	public string m_NDayAgo;
	public string m_NWeekAgo;


	[HideInInspector]
	public UIGrid m_GridAligner;

	[HideInInspector]
	public BasePage m_MailPage;

	[HideInInspector]
	public MailData m_MailAttached;

	// Use this for initialization
	void Start () {
		// The creator must assign the mail before Start runs; otherwise the row keeps its prefab
		// contents.
		if(m_MailAttached == null)
			return;

		m_LabelTitle.text = m_MailAttached.Sender;
		m_LabelContent.text = m_MailAttached.Title;

		m_LabelTimeLeft.text = GetTimeDesc();
		if (m_MailAttached.RewardId.Count == 0){
			m_RewardGo.SetActive(false);
		}
		else{
			m_RewardGo.SetActive(true);

			// RewardId and RewardCount are read as parallel lists, and only index 0 is displayed.
			m_SpriteReword.spriteName = ModelHub.Ins.GetUISpriteName(m_MailAttached.RewardId[0]);
			m_SpriteRewordFrame.spriteName = ModelHub.Ins.GetUIFrameName(m_MailAttached.RewardId[0]);
			m_LabelCount.text = m_MailAttached.RewardCount[0].ToString();
			m_SpriteRewordFrame.gameObject.SetActive(true);
		}
	}

	string GetTimeDesc(){
		DateTime created = QsTimeUtil.StampToServerDate(m_MailAttached.DeliverTime);
		DateTime now = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);

		// Examples: 40 minutes gives m_InHour; 0 days and 5 hours gives m_Today; 3 days gives
		// m_NDayAgo formatted with 3; 15 days gives m_NWeekAgo formatted with 2, from the integer
		// division 15/7.
		TimeSpan dt = now - created;

		if (dt.Days == 0 && dt.Hours < 1)
			return m_InHour;
		if (dt.Days < 1)
			return m_Today;
		if (dt.Days < 7)
			return string.Format(m_NDayAgo, dt.Days);
		return string.Format(m_NWeekAgo, dt.Days / 7);
	}

	public void OnViewMail(){
		MailViewPage.Ins.m_MailAttached = m_MailAttached;
		m_MailPage.PageManager.PopUp(MailViewPage.Ins, null);
	}

	public void OnMarkAsRead(){
		QsNetOperation readop = new MailData.ReadOrTakeReward(m_MailAttached);
		readop.Execute();

		m_MailPage.WaitOperation(readop, OnReadDoneCallBack, true);
	}

	void OnReadDoneCallBack(IOperation op){
		if (op.Result.IsAllRight){
			gameObject.SetActive(false);
			// The row is detached from the grid's child list before it is destroyed.
			m_GridAligner.RemoveChild(transform);
			NGUITools.Destroy(gameObject);
		}
		else{
			// On failure the row stays, and the page's common error handling receives this same
			// callback.
			m_MailPage.HandleCommonException(op, OnReadDoneCallBack);
			return;
		}
	}
}
