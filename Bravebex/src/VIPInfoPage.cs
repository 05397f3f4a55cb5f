/*
 * Shows the player's VIP level, progress toward the next level, and a horizontally scrolled row of
 * ten per-level gift pages with buy buttons. Awake fills each page's description and prices from
 * VipLevelInfo.Ins.vipLevelMap entries 1 to 10 and sets the button states. OnEnterBegin rebuilds
 * the model lists, refreshes the header and slides the strip so the selected level is centered.
 * Each OnUpdate redraws the header, and when TotalPayDiamond changes it recomputes progress and
 * buttons. currentLevel is the shared selected level, stepped by the prev/next handlers and read
 * by the purchase path FuncCheckBuyGift, then FuncGetAward, then GetAwardSuccess.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Player = IxvaZo.Player;

public class VIPInfoPage : BasePage
{
	public UIGrid m_ContainerGrid;
	public GameObject m_AlignerPrefabGo;
	public GameObject m_ItemPrefabGo;
	public UILabel m_TitleLabel;
	public string m_TileFormat;

	public UISprite vipCurrent;
	public UISprite vipNext;
	public UISlider moneyPercent;
	public UILabel moneyMore;
	public string needMoreText;
	public SpringPanel scrollView;
	public GameObject[] VipPages;   //V1~V10的VIP信息介绍

	/// <summary>
	/// ResetModelList reads slots 0 to 9, and slot i shows the gifts of VIP level i+1, so every
	/// slot must be assigned before it runs.
	/// </summary>
	public ModelListCtrl[] m_ModelList = new ModelListCtrl[10];

	public override void Awake()
	{
		// base.Awake()必须调用在前面，因为ss那套代码需要用到一些控件初始化需要的数据
		base.Awake();
		
		// 取得ScrollView以用于“全新”的推送红圈的控制
		scrollView = m_ContainerGrid.transform.parent.GetComponent<SpringPanel>();

		// This can be 0 for a player without VIP; OnEnter and UpdateCurrentPageVipInfo lift it to
		// at least 1.
		currentLevel = Player.Ins.VipLevel;		// 当前显示的vip礼包预展示界面

		//自动刷新控制界面的大小
		for (int i = 0; i < VipPages.Length; i++)
		{
			//Vip信息的高度自动调整
			Transform trans = VipPages [i].transform.FindChild ("ScrollView/grid/Item/LabelInfo");
			UILabel infoText = trans.GetComponent<UILabel>();
			infoText.text = IxvaZo.VipLevelInfo.Ins.vipLevelMap [i + 1].Description;
			// The label grows to fit its wrapped text plus a 20-unit margin, e.g. a printed height
			// of 135.6 becomes 155.
			infoText.height = (int)(infoText.printedSize.y) + 20;

			//礼包价值预览
			trans = VipPages [i].transform.FindChild ("SaleInfo/LV1");
			infoText = trans.GetComponent<UILabel>();
			infoText.text = "" + IxvaZo.VipLevelInfo.Ins.vipLevelMap [i + 1].giftCostOriginalDiamond;

			trans = VipPages [i].transform.FindChild ("SaleInfo/LV2");
			infoText = trans.GetComponent<UILabel>();
			infoText.text = "" + IxvaZo.VipLevelInfo.Ins.vipLevelMap [i + 1].giftCostRealDiamond;

			//解决描述文字的位置偏移
			UIScrollView sv = VipPages[i].transform.Find("ScrollView").GetComponent<UIScrollView>();
			// Resetting after the label is resized makes the scroll view measure the new content
			// height.
			sv.ResetPosition();
		}

		UpdateBuyButton();  //开启时自动计算VIP礼包是否购买-更改当前购买按钮的状态
	}

	public override void Start()
	{
		base.Start();

		m_PageManager = GetComponentInParent<PageManager>();
	}

	private void UpdateBuyButton()
	{
		// Both sprites are hidden first so exactly one state shows; a state other than 0, 1 or 2
		// leaves both hidden and the collider unchanged.
		for(int i = 0; i < 10; ++i)
		{
			Transform canBuy = VipPages [i].transform.FindChild ("ButtonBuy/Sprite-On");
			canBuy.gameObject.SetActive (false);
			Transform hasBuy = VipPages [i].transform.FindChild ("ButtonBuy/Sprite-Off");
			hasBuy.gameObject.SetActive (false);

			int currentState = Player.Ins.GetVipGiftState (i+1);
			if(currentState == 0)   //当前礼包无法购买
			{
				canBuy.gameObject.SetActive (true);
				UISprite mSprite = canBuy.GetComponent<UISprite>();
				mSprite.spriteName = "goumai_1";
				// The collider on the ButtonBuy parent decides whether the button can be clicked,
				// so state 0 shows the button but blocks it.
				canBuy.parent.GetComponent<BoxCollider2D> ().enabled = false;
			}
			else if(currentState == 1)  //当前条件达到可以收取
			{
				canBuy.gameObject.SetActive (true);
				UISprite mSprite = canBuy.GetComponent<UISprite>();
				mSprite.spriteName = "goumai_3";
				canBuy.parent.GetComponent<BoxCollider2D> ().enabled = true;
			}
			else if(currentState == 2)       //当前已经购买礼包
			{
				hasBuy.gameObject.SetActive (true);
				hasBuy.parent.GetComponent<BoxCollider2D> ().enabled = false;
			}
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		Refresh(null);

		// 更新数据
		if(lastTotalPayDiamond != Player.Ins.TotalPayDiamond)
		{
			lastTotalPayDiamond = Player.Ins.TotalPayDiamond;

			UpdateVIPInfoBlock();	//更新VIPLEVEL
			UpdateBuyButton();	//每一次钻石改变时自动更新控制按钮的状态;
		}
	}

	//开启时不管当前需要更新的VIPLEVEL;直接开启当前VIP等级
	public override void OnEnter (BasePage.PageEvent p)
	{
		//只针对打开关闭界面进行操作;
		if(p != null && p.IntParam == 0)
		{
			currentLevel = (Player.Ins.VipLevel > 0)?Player.Ins.VipLevel:1;

			//解决每个vip界面的描述文本的偏移量
			for (int i = 0; i < VipPages.Length; i++) {
				UIScrollView sv = VipPages[i].transform.Find("ScrollView").GetComponent<UIScrollView>();
				sv.transform.localPosition = new Vector3 (0, -98, 0);
				UIPanel panel = sv.GetComponent<UIPanel>();
				Vector2 tmpV = panel.clipOffset;
				tmpV.y = 11;
				panel.clipOffset = tmpV;
			}
		}
		base.OnEnter (p);
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		Refresh(null);

		RearrangeItems();

		m_ContainerGrid.Reposition();

		// 刷新panel，确保panel在面板出现的第一时间就把clipping刷出来
		// 不然会有一部分出现在面板外一小段时间
		UIPanel panel = gameObject.GetComponentInParent<UIPanel>();
		panel.SetDirty();
		
		// 更新VIPINFO-每次点开更新控制按钮
		UpdateCurrentPageVipInfo();

		//打开时将滑动居中

		int newCurrentLevel = Mathf.Max(1,currentLevel);
		// Each page is 788 units wide and level 5 sits at x = 0, e.g. level 1 gives 3152 and level
		// 10 gives -3940.
		float x = (5-newCurrentLevel) * 788;
		scrollView.transform.localPosition = new Vector3(x,-62, 0);
		UIPanel tmpPanel = scrollView.GetComponent<UIPanel>();
		Vector2 tmpV = tmpPanel.clipOffset;
		tmpV.x = x;

		// The clip offset is the negated vector, so as the panel moves by x the clip window moves
		// by -x and keeps the same content visible.
		tmpPanel.clipOffset = -tmpV;
		// The spring is started at the spot just set, so it holds the panel there instead of
		// pulling it back to an older target.
		SpringPanel.Begin (scrollView.gameObject, new Vector3(x,-62, 0), 13);
	}

	/// <summary>
	/// Waits 0.1 seconds, then springs the strip to the page of the current selection, using the
	/// same 788-unit formula as OnEnterBegin.
	/// </summary>
	private IEnumerator DelayReposition()
	{
		yield return new WaitForSeconds (0.1f);
		int currentLevel = Mathf.Max(1,this.currentLevel);
		float x = (5-currentLevel) * 788;
		SpringPanel.Begin (scrollView.gameObject, new Vector3 (x, -62, 0), 13);
		yield return null;
	}

	public void OnMovePreLevel()
	{
		// Stepping back stops at level 1.
		currentLevel--;
		if(currentLevel < 1)
		{
			currentLevel = 1;
		}
		UpdateCurrentPageVipInfo ();
		StartCoroutine (DelayReposition ());
	}

	public void OnMoveNextLevel()
	{
		// A selection of 0 is lifted to 1 before stepping, so 0 moves to 2; the result is capped
		// at 10.
		if(currentLevel < 1)
		{
			currentLevel = 1;
		}
		currentLevel++;
		if(currentLevel > 10)
		{
			currentLevel = 10;
		}
		UpdateCurrentPageVipInfo ();
		StartCoroutine (DelayReposition ());
	}

	private void RearrangeItems()
	{
		// Every tracked item and aligner object is destroyed and its list emptied before the
		// header and model lists are rebuilt.
		foreach(SignGiftItemCtrl item in m_ActiveGemItems)
		{
			NGUITools.Destroy(item.gameObject);
		}
		m_ActiveGemItems.Clear();
		
		foreach(GameObject aligner in m_ActiveGemAligners)
		{
			NGUITools.Destroy(aligner);
		}
		m_ActiveGemAligners.Clear();

		UpdateVIPInfoBlock();
		ResetModelList();
	}

	private List<GameObject> m_ActiveGemAligners = new List<GameObject>();
	private List<SignGiftItemCtrl> m_ActiveGemItems = new List<SignGiftItemCtrl>();
	private int lastTotalPayDiamond = -1;
	private int currentLevel;

	public override void Refresh(BasePage.PageEvent p)
	{
		base.Refresh(p);

		UpdateVIPInfoBlock ();
	}
	public void UpdateVIPInfoBlock(){
		//update data info ;or update by delegate 

		vipCurrent.spriteName = "V"+Player.Ins.VipLevel;

		// At level 10 next stays 10, so current equals nextNeed and the bar is shown full.
		int next = Mathf.Clamp(Player.Ins.VipLevel+1,1,10);
		vipNext.spriteName = "V"+next;

		//进度
		int current = (IxvaZo.VipLevelInfo.Ins.vipLevelMap[Player.Ins.VipLevel].NeedDiamond);;
		int nextNeed = (IxvaZo.VipLevelInfo.Ins.vipLevelMap[next].NeedDiamond);
		if (nextNeed == current) {
			moneyPercent.value = 1f;
		} else {
			// Progress is the share of the gap paid so far, e.g. current 100, nextNeed 300 and 200
			// paid gives 0.5.
			float percent = (float)(Player.Ins.TotalPayDiamond - current) / (float)(nextNeed-current);
			moneyPercent.value = percent ;
		}

		// The amount still needed is floored at 0.
		moneyMore.text = needMoreText+Mathf.Max(0,nextNeed - Player.Ins.TotalPayDiamond);
		UpdateMyVipInfo ();
	}
	public void ResetModelList()
	{
		// Copies each level's gift models and counts into its list; the loop length comes from
		// GiftCounts, so GiftModels must be at least as long.
		for (int i = 0; i < 10; i++) {
			ModelListCtrl list = m_ModelList[i];
			list.Reset();
			IxvaZo.VipLevelInfo.VipEntry entry = IxvaZo.VipLevelInfo.Ins.vipLevelMap[i+1];
			for( int j = 0; j < entry.GiftCounts.Count; j ++)
			{
				int model = entry.GiftModels[j];
				int count = entry.GiftCounts[j];
				
				list.Models.Add(model);
				list.Counts.Add(count);
			}
			list.HoldPage = this;
			// Dirty tells the list to rebuild its display from the new Models and Counts.
			list.Dirty = true;
		}
	}

	public void FuncGetAward()
	{
		// Asks for the gift of the selected page's level; GetAwardSuccess runs once the waiting
		// block sees the operation finish.
		IxvaZo.Player.GetVipGiftOp op = new IxvaZo.Player.GetVipGiftOp (currentLevel);
		op.Execute();
		WaitOperation(op, new WaitingBlock.OnNetOpDone(GetAwardSuccess), true);
	}
	public void FuncGotoStore(){
		BasePage.PageEvent pe = new BasePage.PageEvent ();
		// IntParam 3 is handed to the store page as its opening parameter.
		pe.IntParam = 3;
		m_PageManager.PushTo(StorePage.Ins, pe);
	}
	public void FuncCheckBuyGift()
	{
		IxvaZo.VipLevelInfo.VipEntry entry = IxvaZo.VipLevelInfo.Ins.vipLevelMap [currentLevel];
		// With too few diamonds the lack box gets this page's manager before showing; otherwise a
		// confirmation calls FuncGetAward on accept.
		if (IxvaZo.Player.Ins.Asset.Diamond.Number < entry.giftCostRealDiamond) {
			LackTipBox.Ins.m_PageManager = m_PageManager;
			LackTipBox.Ins.ShowLackOfDiamond();
		} else {
			LackTipBox.Ins.ShowVipTip( entry.id , entry.giftCostRealDiamond, new EventDelegate(FuncGetAward) );
		}
	}

	private void GetAwardSuccess(IxvaZo.IOperation op)
	{
		// On success the rewards are copied into the reward page, which opens as a popup, and the
		// buttons are redrawn to show the gift as bought; on failure the common handler gets the
		// same callback.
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

			UpdateBuyButton();//购买成功;更改按钮

		}
		else
		{
			HandleCommonException(op, GetAwardSuccess);
		}
	}
	private void UpdateMyVipInfo(){
		int next = Mathf.Min(Player.Ins.VipLevel+1,10);
		vipCurrent.spriteName = "V"+Player.Ins.VipLevel;
		vipNext.spriteName = "V"+next;
	}
	//预览时的各种参数设置

	private void UpdateCurrentPageVipInfo ()
	{
		// Clamps the selection to 1..10 before indexing VipPages, then sets both level badges on
		// that page.
		if(currentLevel < 1)
		{
			currentLevel = 1;
		}
		if(currentLevel > 10)
		{
			currentLevel = 10;
		}
		Transform current = VipPages [currentLevel-1].transform;
		UISprite currentVIP_logo = current.FindChild ("LabelText/VFlag").GetComponent<UISprite>();
		currentVIP_logo.spriteName = "V"+currentLevel;

		currentVIP_logo = current.FindChild ("SaleInfo/VFlag").GetComponent<UISprite>();
		currentVIP_logo.spriteName = "V"+currentLevel;
	}
}
