/*
 * Detail panel for a single VIP level: it holds one VipEntry, shows a recharge or a claim button
 * from the gift state, and lists the gift models. setVipInfo stores the entry and raises m_Dirty,
 * and OnUpdate clears the flag and redraws, so several changes in one frame cost one redraw. The
 * left and right handlers jump to the nearest level in that direction whose gift state is not 2.
 */
using UnityEngine;
using System.Collections.Generic;
using Player = IxvaZo.Player;

public class VipDetailCtrl : BasePage 
{
	[HideInInspector]
	public ActivityTitleItemCtrl		m_TitleCtrl;

	public ModelListCtrl				m_ModelList;
	
	public UIButton						btn_Recharge;
	public UIButton 					btn_GetAward;
	public UIButton						btn_MoveLeft;
	public UIButton						btn_MoveRight;

	public UILabel						m_VipLevel;
	public UILabel						m_VipGiftCost;
	public UILabel						m_VipGiftCost2;
	public UILabel						m_VipGiftOriginCost;


	private IxvaZo.VipLevelInfo.VipEntry vipInfo;

	public bool CanGetVipGift{
		get{
			// Gift state 1 means claimable, 0 means not yet reachable.
			return  Player.Ins.GetVipGiftState(vipInfo.id) == 1;
		}
	}
	
	public bool CanNotGetVipGift{
		get{
			return  Player.Ins.GetVipGiftState(vipInfo.id) == 0;
		}
	}

	public override void Awake ()
	{
		base.Awake ();
		// Starts on entry 0; RefreshVipInfo returns early for ids of 0 or less, so nothing is
		// drawn until a real level is set.
		vipInfo = IxvaZo.VipLevelInfo.Ins.vipLevelMap [0];
	}

	public void setVipInfo (IxvaZo.VipLevelInfo.VipEntry vipInfo)
	{
		this.vipInfo = vipInfo;
		m_Dirty = true;
	}
	public void  RefreshVipInfo() {

		if(vipInfo.id <= 0){
			return;
		}

		bool can_get_gift = CanGetVipGift ;
		// Exactly one of recharge and claim is visible at a time.
		btn_Recharge.gameObject.SetActive(!can_get_gift);
		btn_GetAward.gameObject.SetActive(can_get_gift);
		
		m_VipLevel.text = "VIP"+vipInfo.id.ToString();
		m_VipGiftCost.text = vipInfo.giftCostRealDiamond.ToString();
		m_VipGiftCost2.text = vipInfo.giftCostRealDiamond.ToString();
		m_VipGiftOriginCost.text = "XXX";
		
		ResetModelList();

	}
	public void ResetModelList()
	{
		m_ModelList.Reset();
		// The loop length comes from GiftCounts, so GiftModels must be at least as long.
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

			UpdateEventNotation();
		}
	}
	
	public void FuncGetAward()
	{
		// Claims the gift of the displayed level and routes the reply to GetAwardSuccess.
		IxvaZo.Player.GetVipGiftOp op = new IxvaZo.Player.GetVipGiftOp (vipInfo.id);
		op.Execute();
		WaitOperation(op, new WaitingBlock.OnNetOpDone(GetAwardSuccess), true);
	}
	public void FuncGotoStore(){
		BasePage.PageEvent pe = new BasePage.PageEvent ();
		pe.IntParam = 3;
		m_PageManager.PushTo(StorePage.Ins, pe);
	}
	private void GetAwardSuccess(IxvaZo.IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			UpdateEventNotation();

			IxvaZo.Player.GetVipGiftOp vipOp = (IxvaZo.Player.GetVipGiftOp)op;

			List<LotteryRewardPage.RewardInfo> rewardInfo = new List<LotteryRewardPage.RewardInfo>();
			foreach(var info in vipOp.m_Rewards)
			{
				rewardInfo.Add(info);
			}

			m_PageManager.m_LotteryRewardPage.SetRewardInfo(rewardInfo);
			m_PageManager.m_LotteryRewardPage.m_LotteryData = null;
			m_PageManager.PopUp(m_PageManager.m_LotteryRewardPage, new BasePage.PageEvent(2));	
		}
		else
		{
			HandleCommonException(op, GetAwardSuccess);
		}
	}

	//移动到某个等级
	public void FuncMoveLeft(){
		int currentLevel = this.vipInfo.id;
		if (currentLevel > 1) {
			// Scans downward for a level not in state 2, e.g. from id 5 with levels 4 and 3
			// claimed it moves to 2; if every lower level is claimed nothing changes.
			for(int i = currentLevel-1; i > 0 ; i--){
				if(Player.Ins.GetVipGiftState(i) != 2){
					setVipInfo(IxvaZo.VipLevelInfo.Ins.vipLevelMap[i]);
					break;
				}
			}
		}
	}
	public void FuncMoveRight(){
		int currentLevel = this.vipInfo.id;

		int maxLevel = IxvaZo.VipLevelInfo.Ins.vipLevelMap.Count;
		// With map keys 0 through 10 Count is 11, so the scan reaches at most level 10 and does
		// nothing from level 10.
		if (currentLevel < maxLevel-1) {
			for(int i = currentLevel+1; i < maxLevel ; i++){
				if(Player.Ins.GetVipGiftState(i) != 2){
					setVipInfo(IxvaZo.VipLevelInfo.Ins.vipLevelMap[i]);
					break;
				}
			}
		}
	}

	public void UpdateEventNotation()
	{
		if (m_TitleCtrl) {
		}
	}
}
