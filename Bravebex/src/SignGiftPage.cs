/*
 * Monthly sign-in gift page. On entry it refreshes the title and received count, rebuilds the gift
 * cells in rows of aligner grids, and sets the Facebook share checkbox colours by binding state.
 * Refresh also runs every update but rewrites labels only when the month or the received count
 * changes. The share checkbox is stored in SystemSetting; unchecking it asks for confirmation
 * first.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using FendaTix;
using IxvaZo;

public class SignGiftPage : BasePage
{
	public UIGrid m_ContainerGrid;
	public GameObject m_AlignerPrefabGo;
	public GameObject m_ItemPrefabGo;
	public UILabel m_TitleLabel;
	public UILabel m_SignCountLabel;
	public UILabel m_ShareTipsLabel;
	public UILabel m_ShareRewardLabel;
	public UISprite m_SpGou;
	public UIButton m_hookButton;

	public string ConfirmUnCheckFacebookShareTip = "Are you sure?";
	
	public string m_TileFormat;
	
	/// <summary>
	/// -1 never equals a real month or count, so the first Refresh writes both labels.
	/// </summary>
	int lastMonth = -1; 
	int lastNumRecv =-1;

	
	Color tipsEnableColor = new Color(0x05/ 255.0f, 0xB0/ 255.0f, 0x23/ 255.0f);
	Color shareRewardEnableColor = new Color(0xA6/ 255.0f, 0xB6/ 255.0f, 0x10/ 255.0f);
	Color labelUnableColor = new Color(0.5f, 0.5f, 0.5f);
	
	Color hookEnableColor = new Color(0xFF/ 255.0f, 0xFF/ 255.0f, 0xFF/ 255.0f);
	Color hookUnableColor = new Color(0x66/ 255.0f, 0x66/ 255.0f, 0x66/ 255.0f);
	
	public override void Awake()
	{
		base.Awake();
		// The checkmark starts from the saved share setting.
		m_SpGou.gameObject.SetActive(IxvaZo.SystemSetting.Ins.GetFacebookShareCheck());
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		Refresh();
	}
	
	List<GameObject> m_ActiveGemAligners = new List<GameObject>();
	List<SignGiftItemCtrl> m_ActiveGemItems = new List<SignGiftItemCtrl>();
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		Refresh();
		RearrangeItems();
		m_ContainerGrid.Reposition();
		UIPanel up = gameObject.GetComponentInParent<UIPanel>();
		// Marks the parent panel dirty after the rebuild so the new widgets are drawn.
		up.SetDirty();
	
		// Without a Facebook binding, the checkbox and its labels are greyed and the button is
		// disabled.
		if(IxvaZo.BindingData.Ins.IsFacebookBinded)
		{
			m_SpGou.color = hookEnableColor;
			m_ShareTipsLabel.color = tipsEnableColor;
			m_ShareRewardLabel.color = shareRewardEnableColor;
			m_hookButton.enabled = true;
		}
		else
		{
			m_SpGou.color = hookUnableColor;
			m_ShareTipsLabel.color = labelUnableColor;
			m_ShareRewardLabel.color = labelUnableColor;
			m_hookButton.enabled = false;
		}
	}
	
	/// <summary>
	/// Destroys the previous cells and rows, then starts a new aligner row every maxPerLine gifts.
	/// With maxPerLine 7 and 30 gifts, rows start at indexes 0, 7, 14, 21 and 28, giving five rows
	/// with two items in the last. A maxPerLine of 0 makes the modulo throw.
	/// </summary>
	void RearrangeItems()
	{
		foreach (var old in m_ActiveGemItems)
		{
			NGUITools.Destroy(old.gameObject);
		}
		m_ActiveGemItems.Clear();
		
		foreach (var old in m_ActiveGemAligners)
		{
			NGUITools.Destroy(old);
		}
		m_ActiveGemAligners.Clear();
		
		UIGrid aligner = m_AlignerPrefabGo.GetComponent<UIGrid>();
		int maxItemInAligner = aligner.maxPerLine;
		GameObject alignerGo = null;
		int count = 0;
		List<SignGiftData> signGifts = GiftDataHub.Ins.SignGifts;
		for (int k = 0; k < signGifts.Count; k++)
		{
			if (count % maxItemInAligner == 0)
			{
				alignerGo = NGUITools.AddChild(m_ContainerGrid.gameObject, m_AlignerPrefabGo);
				m_ActiveGemAligners.Add(alignerGo);
			}
			
			GameObject itemGo = NGUITools.AddChild(alignerGo, m_ItemPrefabGo);
			SignGiftItemCtrl itemCtrl = itemGo.GetComponent<SignGiftItemCtrl>();
			itemCtrl.m_GridAligner = alignerGo.GetComponent<UIGrid>();
			itemCtrl.m_HoldPage = this;
			SignGiftData data = signGifts[k];
            //now check for vip double
			int vipLevel = 0;
			// Both calls use the 1-based day k+1. The first, with level 10, sets the cell's VIP
			// badge level. The second, with the player's level, sets CntMulti 2 on the hub's gift
			// entry itself.
			if(IxvaZo.VipLevelInfo.Ins.IVIPGoodDouble(k+1, 10, ref vipLevel))
			{
				itemCtrl.vipLevel = vipLevel;
			}
			if (IxvaZo.VipLevelInfo.Ins.IVIPGoodDouble(k+1, IxvaZo.Player.Ins.VipLevel, ref vipLevel))
            {
                data.CntMulti = 2;
            }
			itemCtrl.m_GiftData = data;
			m_ActiveGemItems.Add(itemCtrl);
			
			count++;
		}		
	}

	public override void Refresh(PageEvent p = null)
	{
		base.Refresh(p);
		
		// Server time converted to a local date decides which month the title shows.
		System.DateTime time = QsTimeUtil.StampToLocalDate(QsTimeUtil.ServerTimeStamp);
		  						          
		if (lastMonth != time.Month)
		{
			string monthStr = QsTimeUtil.Month(time.Month);
			m_TitleLabel.text = string.Format(m_TileFormat, monthStr);
			lastMonth = time.Month;
		}
		
		if(lastNumRecv != GiftDataHub.Ins.SignGiftReceived)
		{
			m_SignCountLabel.text = GiftDataHub.Ins.SignGiftReceived.ToString();
			lastNumRecv = GiftDataHub.Ins.SignGiftReceived;
		}
	}
	
	public void OnUnCheckFacebookShare()
	{
		m_SpGou.gameObject.SetActive(false);
		IxvaZo.SystemSetting.Ins.SetFacebookShareCheck(false);
	}
	
	/// <summary>
	/// If sharing is checked, a Yes/No box confirms and Yes calls OnUnCheckFacebookShare. If it is
	/// unchecked, it is checked at once.
	/// </summary>
	public void OnCheckShareFacebook()
	{
		Debuger.Log("click OnCheckShareFacebook");
		if(IxvaZo.SystemSetting.Ins.GetFacebookShareCheck())
		{
			MessageboxManage.Instance.ShowYesNo(ConfirmUnCheckFacebookShareTip, "Yes", "No", new EventDelegate(OnUnCheckFacebookShare),MessageBox.TitleMode.Notice);
		}
			
		else
		{
			m_SpGou.gameObject.SetActive(true);
			IxvaZo.SystemSetting.Ins.SetFacebookShareCheck(true);
		}
		
	}
}
