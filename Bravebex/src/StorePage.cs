/*
 * Runs the shop page. On start it builds one item control per lottery and per trade, and it keeps
 * those items and a VIP progress bar refreshed. It also handles the app-store payment round trip.
 * Each payment is written to PlayerPrefs before it is sent to the server and is cleared when the
 * reply arrives, so a record left by an interrupted session is resent the next time the page
 * wakes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorePage : TabbedPage
{
	/// <summary>
	/// Binds one store id to the prefab and grid its trades are shown with; Items is filled at
	/// runtime and not serialized.
	/// </summary>
	[System.Serializable]
	public class StoreInfo
	{
		public int StoreId;
		
		public StoreItemCtrl ItemPrefab;
		public UIGrid ItemContainer;
		
		[System.NonSerialized]
		public List<StoreItemCtrl> Items = new List<StoreItemCtrl>();
	}
	
	[System.Serializable]
	public class LotteryInfo
	{
        /// <summary>
        /// Prefabs are used in turn, one per lottery, cycling when there are more lotteries than
        /// prefabs.
        /// </summary>
        public LotteryStoreItemCtrl[] ItemPrefabs;
		public UIGrid ItemContainer;
		
		[System.NonSerialized]
		public List<LotteryStoreItemCtrl> Items = new List<LotteryStoreItemCtrl>();
	}
	
	public StoreInfo[] m_StoreViews;
	public LotteryInfo m_LotteryView;
	public LotteryRewardPage m_LotteryRewardPage;
	public UISprite vipCurrent;
	public UISprite vipNext;
	public UISlider moneyPercent;
	public UILabel moneyMore;
	public string needMoreText;
	public UILabel titleLabel;
    public RedirectButton m_BackButton;
	
	public static StorePage Ins;
	
	public string textPaySuccess = string.Empty;
	
	public string textPaySuccessTips = string.Empty;
	
	public string textPaySuccessWaiting = string.Empty;
	
	public override void Awake()
	{
		base.Awake();
		
		Ins = this;
		
		IxvaZo.QueryDiamondUpdater.Ins.mStorePage = this;
		
		// The pending-payment record is keyed per account by appending the OpenID, so one player's
		// unfinished payment is not resent for another.
		string playerPrefName = AppStore.PayFileName + IxvaZo.Player.Ins.OpenID;
		if (PlayerPrefs.HasKey(playerPrefName))
		{
			string record = PlayerPrefs.GetString(playerPrefName);
			string[] content = record.Split('\t');
			// A record with fewer than three tab-separated fields is skipped, including the empty
			// string that OnPayDone writes once a payment settles.
			if (content.Length >= 3)
			{
				int diamondCount = int.Parse(content[0]);
				int tradeId = int.Parse(content[1]);
				string receipt = content[2];
				
				DoPayCheck(diamondCount, tradeId, receipt);
			}
		}
	}
	
	/// <summary>
	/// Saves the record before sending, so the next Awake resends it if no reply arrives. Then it
	/// credits the diamonds through QueryDiamondUpdater and waits for the server, with OnPayDone as
	/// the callback.
	/// </summary>
	public void DoPayCheck(int diamondCount, int tradeID, string receipt)
	{
		string playerPrefName = AppStore.PayFileName + IxvaZo.Player.Ins.OpenID;
		string record = diamondCount.ToString() + "\t" + tradeID.ToString() + "\t" + receipt;
		PlayerPrefs.SetString(playerPrefName, record);
		
		IxvaZo.QueryDiamondUpdater.Ins.AddRechargeDiamond(diamondCount);
		IxvaZo.QsNetOperation op = new IxvaZo.OpAppStorePay(tradeID, receipt);
		op.Execute();
		WaitOperation(op, OnPayDone, true);
	}
	
	public void OnPayDone(IxvaZo.IOperation op)
	{
		// The record is kept only when the server reports RepeatedCharge; every other result,
		// error or not, clears it.
		if (op.Result.eCode != Qs.ECode.RepeatedCharge)
		{
			string playerPrefName = AppStore.PayFileName + IxvaZo.Player.Ins.OpenID;
			PlayerPrefs.SetString(playerPrefName, string.Empty);
		}
		
		if (op.Result.HasError)
		{
			HandleCommonException(op, OnPayDone);
		}
		else
		{
			Refresh(null);
		}
	}
	
	public override void Start()
	{
		GameObject appStoreGO = new GameObject("AppStore");
		appStoreGO.AddComponent<AppStore>();
		
		LoadStoreItems();
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		Refresh(null);
        // The back button is hidden when the menu page's panel depth is above this page's, and
        // shown otherwise.
        if (PageManager.m_MenuPage.gameObject.GetComponent<UIPanel>().depth > this.gameObject.GetComponent<UIPanel>().depth)
            m_BackButton.gameObject.SetActive(false);
        else
            m_BackButton.gameObject.SetActive(true);
	}
	
	protected override void OnEnterEnd()
	{
		base.OnEnterEnd();
		
		UIPanel panel = GetComponentInParent<UIPanel>();
		panel.SetDirty();
    }
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if(m_Dirty)
		{
			Refresh(null);
			m_Dirty = false;
		}
		
		// lastTotalPayDiamond starts at -1, so the first update redraws the VIP block; after that
		// it redraws only when the total changes.
		if(lastTotalPayDiamond != IxvaZo.Player.Ins.TotalPayDiamond)
		{
			lastTotalPayDiamond = IxvaZo.Player.Ins.TotalPayDiamond;
			UpdateVIPInfoBlock();
		}
	}
	
	public override void Refresh(PageEvent p)
	{
		base.Refresh(p);
		
		foreach(StoreInfo i in m_StoreViews)
		{
			foreach(StoreItemCtrl item in i.Items)
			{
				item.Refresh();
			}
		}
		
		UpdateVIPInfoBlock();
	}

	void LoadStoreItems()
	{
		for(int index = 0; index < IxvaZo.LotteryHub.Ins.AllLottery.Count; index++)
		{
            // Example: with two prefabs, lotteries 0, 1 and 2 use prefabs 0, 1 and 0.
            GameObject Go = NGUITools.AddChild(m_LotteryView.ItemContainer.gameObject, m_LotteryView.ItemPrefabs[index % m_LotteryView.ItemPrefabs.Length].gameObject);
			LotteryStoreItemCtrl it = Go.GetComponent<LotteryStoreItemCtrl>();
			it.m_LotteryData = IxvaZo.LotteryHub.Ins.AllLottery[index];
			it.m_StorePage = this;
			it.m_RewardPage = m_LotteryRewardPage;
			
			it.m_GridAligner = m_LotteryView.ItemContainer;
			
			m_LotteryView.Items.Add(it);
		}
		
		foreach(StoreInfo storeInfo in m_StoreViews)
		{
			// Each trade of the view's store id gets one StoreItemCtrl, which Refresh later walks.
			IEnumerable<IxvaZo.TradeData> trades = IxvaZo.TradeHub.Ins.GetByStoreId(storeInfo.StoreId);
			foreach(IxvaZo.TradeData i in trades)
			{
				GameObject Go = NGUITools.AddChild(storeInfo.ItemContainer.gameObject, storeInfo.ItemPrefab.gameObject);
				StoreItemCtrl it = Go.GetComponent<StoreItemCtrl>();
				it.m_TradeData = i;
				it.m_StorePage = this;
				storeInfo.Items.Add(it);
			}
		}
	}
	
	public void ShowDiamondArrived(int count)
	{
		MessageboxManage.Instance.ShowOK(string.Format(textPaySuccess, count), null, MessageBox.TitleMode.Notice);
	}
	
	public void ShowDiamondWaiting()
	{
		MessageboxManage.Instance.ShowOK(textPaySuccessWaiting, null, MessageBox.TitleMode.Notice);
	}
	
	public void ShowDiamondArrivedTips(int count)
	{
		ShowTips(string.Format(textPaySuccessTips, count), false);
	}
	
	public void UpdateVIPInfoBlock()
	{
		vipCurrent.spriteName = "V" + IxvaZo.Player.Ins.VipLevel.ToString();
		
		// The next level is clamped to 1..10, so at level 10 both levels are 10 and their
		// thresholds match.
		int nextVipLevel = Mathf.Clamp(IxvaZo.Player.Ins.VipLevel + 1, 1, 10);
		vipNext.spriteName = "V" + nextVipLevel.ToString();
		
		int curLevelMoney = IxvaZo.VipLevelInfo.Ins.vipLevelMap[IxvaZo.Player.Ins.VipLevel].NeedDiamond;
		int nextLevelMoney = IxvaZo.VipLevelInfo.Ins.vipLevelMap[nextVipLevel].NeedDiamond;
		// Equal thresholds mean there is no higher level, so the bar is shown full and no division
		// by zero happens.
		if(nextLevelMoney == curLevelMoney)
		{
			moneyPercent.value = 1f;
		}
		else
		{
			// Example: thresholds 100 and 300 with 200 paid give (200 - 100) / (300 - 100) = 0.5.
			float percent = ((float)(IxvaZo.Player.Ins.TotalPayDiamond - curLevelMoney)) / ((float)(nextLevelMoney - curLevelMoney));
			moneyPercent.value = percent;
		}
		
		moneyMore.text = needMoreText + Mathf.Max(0, nextLevelMoney - IxvaZo.Player.Ins.TotalPayDiamond);
	}
	
	public void CancelWaitingForProductList()
	{
		for(int i = 0; i < m_StoreViews.Length; i++)
		{
			for(int j = 0; j < m_StoreViews[i].Items.Count; j++)
			{
				m_StoreViews[i].Items[j].CancelWaitingForProductList();
			}
		}
	}
	
	int lastTotalPayDiamond = -1;
}
