/*
 * Shows the gift for one VIP level: its items and counts, its two diamond costs, and the button or
 * mark that fits the player's gift state. setVipInfo stores the level entry and rebuilds the item
 * list at once, while costs, sprites and buttons wait for OnUpdate to see m_Dirty. A purchase goes
 * from FuncCheckBuyGift through a tip box to FuncGetAward, which runs a network operation and
 * hands it to GetAwardSuccess once done.
 */
using UnityEngine;
using System.Collections.Generic;
using Player = IxvaZo.Player;

public class VipGiftGridPage : BasePage 
{	
	public ModelListCtrl				m_ModelList;
	
	public UIButton						btn_Recharge;
	public UIButton 					btn_GetAward;
	
	public UISprite						m_hasBuy;
	public UISprite						m_VipLevel;
	public UISprite						m_VipLevel2;
	public UILabel						m_VipGiftCost;
	public UILabel						m_VipGiftCost2;
	public UILabel						m_VipGiftOriginCost;
	
	
	private IxvaZo.VipLevelInfo.VipEntry vipInfo;
	

	public override void Awake ()
	{
		base.Awake ();
		// Entry 0 is a placeholder and RefreshVipInfo ignores it until setVipInfo gives a real
		// level.
		vipInfo = IxvaZo.VipLevelInfo.Ins.vipLevelMap [0];
	}

	/// <summary>
	/// Lets an owner page force a refresh of buttons and labels on the next frame without changing
	/// the level.
	/// </summary>
	public void MakeDirty(){
		m_Dirty = true;
	}

	public void setVipInfo (IxvaZo.VipLevelInfo.VipEntry vipInfo)
	{
		this.vipInfo = vipInfo;
		// The model list is rebuilt at once, while the labels wait for the next OnUpdate through
		// m_Dirty.
		ResetModelList ();
		
		m_Dirty = true;
	}
	public void  RefreshVipInfo() {

		if(vipInfo.id <= 0){
			return;
		}

		// State 0 shows only the recharge button, 1 only the get-award button, and 2 only the
		// has-bought mark; any other value hides all three.
		int gift_state = Player.Ins.GetVipGiftState (vipInfo.id);
		bool can_get_gift = gift_state == 1;
		btn_Recharge.gameObject.SetActive(gift_state == 0);
		btn_GetAward.gameObject.SetActive(can_get_gift);
		m_hasBuy.gameObject.SetActive (gift_state == 2);
		
		// The level sprite name is built from the id, so id 3 gives "V3".
		m_VipLevel.spriteName = "V"+vipInfo.id.ToString();
		m_VipLevel2.spriteName = "V"+vipInfo.id.ToString();
		m_VipGiftCost.text = vipInfo.giftCostRealDiamond.ToString();
		m_VipGiftCost2.text = vipInfo.giftCostRealDiamond.ToString();
		m_VipGiftOriginCost.text = vipInfo.giftCostOriginalDiamond.ToString();

	}
	public void ResetModelList()
	{
		m_ModelList.Reset();
		// The loop count comes from GiftCounts, so GiftModels needs at least as many entries or
		// the indexing throws.
		for( int i = 0; i < vipInfo.GiftCounts.Count; i ++)
		{
			int model = vipInfo.GiftModels[i];
			int count = vipInfo.GiftCounts[i];

			m_ModelList.Models.Add(model);
			m_ModelList.Counts.Add(count);
		}
		m_ModelList.HoldPage = this;
		m_ModelList.Dirty = true;
	}
	
	public override void Start ()
	{
		m_PageManager = GetComponentInParent<PageManager>();
	}

	protected override void OnUpdate ()
	{
		if(m_Dirty)
		{
			m_Dirty = false;
			
			RefreshVipInfo();
		}
	}
	
	public void FuncGetAward()
	{
		IxvaZo.Player.GetVipGiftOp op = new IxvaZo.Player.GetVipGiftOp (vipInfo.id);
		op.Execute();
		WaitOperation(op, new WaitingBlock.OnNetOpDone(GetAwardSuccess), true);
	}
	public void FuncGotoStore(){
		BasePage.PageEvent pe = new BasePage.PageEvent ();
		pe.IntParam = 3;
		m_PageManager.PushTo(StorePage.Ins, pe);
	}
	public void FuncCheckBuyGift()
	{
		// When the player has fewer diamonds than the real cost, the lack box gets this page's
		// manager before it is shown; otherwise the VIP tip box receives FuncGetAward to run on
		// confirm.
		if (IxvaZo.Player.Ins.Asset.Diamond.Number < vipInfo.giftCostRealDiamond) {
			LackTipBox.Ins.m_PageManager = m_PageManager;
			LackTipBox.Ins.ShowLackOfDiamond();
		} else {
			LackTipBox.Ins.ShowVipTip(vipInfo.id,vipInfo.giftCostRealDiamond,new EventDelegate(FuncGetAward));
		}
	}

	private void GetAwardSuccess(IxvaZo.IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			IxvaZo.Player.GetVipGiftOp vipOp = (IxvaZo.Player.GetVipGiftOp)op;
			
			List<LotteryRewardPage.RewardInfo> rewardInfo = new List<LotteryRewardPage.RewardInfo>();
			foreach(var info in vipOp.m_Rewards)
			{
				rewardInfo.Add(info);
			}
			
			m_PageManager.m_LotteryRewardPage.SetRewardInfo(rewardInfo);
			m_PageManager.m_LotteryRewardPage.m_LotteryData = null;
			m_PageManager.PopUp(m_PageManager.m_LotteryRewardPage, new BasePage.PageEvent(2));
			// Marks the page dirty so the next frame shows the new gift state, such as the
			// has-bought mark.
			m_Dirty = true;
		}
		else
		{
			HandleCommonException(op, GetAwardSuccess);
		}
	}
}
