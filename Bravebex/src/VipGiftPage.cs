/*
 * Builds a horizontal strip of VipGiftGridPage cells, one per level from 1 to Count-1, and keeps
 * curLevel in step with the scroll position. Refresh destroys the old cells, creates new ones a
 * cellWidth apart, hooks the scroll callbacks, selects the first level whose gift is not claimed
 * and positions the strip after a short delay. A level L sits at x = 2705 - (L-1)*cellWidth,
 * written to the transform, the negated clip offset and the spring target so all three agree.
 * Stopping a drag turns the position back into a level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Player = IxvaZo.Player;

public class VipGiftPage : BasePage 
{	
	public UIButton						btn_MoveLeft;
	public UIButton						btn_MoveRight;
	
	public UIScrollView	 				m_ScrollView;
	
	private int							curLevel ;
	public UIGrid						m_grid;

	private const int					padding = 600;
	private int							m_MaxWidth;
	
	private List<VipGiftGridPage> 		m_grids;
	
	public UISprite						m_NewFirstPay;				//首次充值提醒

	public GameObject 					m_VipGridPagePrefab; 		//格子预设体

	private bool isDraging;

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Start ()
	{
		m_PageManager = GetComponentInParent<PageManager>();

		Refresh();
	}

	protected override void OnUpdate ()
	{
		if(m_Dirty)
		{
			m_Dirty = false;
			
			UpdateEventNotation();
		}
	}

	public override void OnEnter (BasePage.PageEvent p)
	{
		// Centers on the player's VIP level, or level 1 for a non-VIP player.
		curLevel = (Player.Ins.VipLevel > 0)?Player.Ins.VipLevel:1;
		//先直接定位到当前等级的位置

		//将摄像机的移动转换到grid的移动中来
		
		Vector3 target = new Vector3(2705-(curLevel-1)*m_grid.cellWidth,0,0);
		m_ScrollView.transform.localPosition = target;
		
		UIPanel panel = m_ScrollView.gameObject.GetComponent<UIPanel>();
		panel.clipOffset = -target;
		
		SpringPanel sp = m_ScrollView.gameObject.GetComponent<SpringPanel>();
		sp.target = target;

		base.OnEnter (p);
	}

	public void ResetVipLevel()
	{
		// Picks the first level whose gift state is not 2; if every level is claimed, curLevel
		// keeps its earlier value and only a 0 becomes Count-1.
		int allLevels = IxvaZo.VipLevelInfo.Ins.vipLevelMap.Count;
		for (int i = 1; i < allLevels; i++) {
			 int state = Player.Ins.GetVipGiftState (i);

			if(state != 2){
				curLevel = i;
				break;
			}
		}
		//其他状态直接显示最后一级
		curLevel = (curLevel == 0)?allLevels-1:curLevel;
		
		Debuger.Log ("curLevel ="+curLevel);
		ResetPosition ();


	}
	
	//定位当前的礼包级别
	public void ResetPosition(){
		

		//将摄像机的移动转换到grid的移动中来
		
		Vector3 target = new Vector3(2705-(curLevel-1)*m_grid.cellWidth,0,0);
		m_ScrollView.transform.localPosition = target;
		
		UIPanel panel = m_ScrollView.gameObject.GetComponent<UIPanel>();
		panel.clipOffset = -target;
		
		SpringPanel sp = m_ScrollView.gameObject.GetComponent<SpringPanel>();
		sp.target = target;
	}
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		Refresh();

		m_Dirty = true;
	}
	
	public void MakeDirty(){
		UpdateEventNotation();
		// Before the first Refresh there are no cells, so only the marker is updated.
		if (m_grids == null) {
			return;
		}
		
		for (int i = 0; i < m_grids.Count; i++) {
			m_grids[i].MakeDirty();
		}
	}
	

	
	public void Refresh()
	{
		
		//先清楚数据
		for (int i = 0; i < m_grid.transform.childCount; ) {
			NGUITools.Destroy(m_grid.transform.GetChild(0).gameObject);
		}
		
		//再重新生成vip界面-从第二个等级开始
		m_grids = new List<VipGiftGridPage>();
		
		int allLevels = IxvaZo.VipLevelInfo.Ins.vipLevelMap.Count;

		for (int i = 1; i < allLevels; i++) {
			IxvaZo.VipLevelInfo.VipEntry entry = IxvaZo.VipLevelInfo.Ins.vipLevelMap[i];
			
			GameObject itemGo = NGUITools.AddChild(m_grid.gameObject, m_VipGridPagePrefab);
			VipGiftGridPage item = itemGo.GetComponent<VipGiftGridPage>();
			m_grids.Add(item);
			// Cell i is placed at cellWidth*(i-1), so level 1 is at 0.
			itemGo.transform.localPosition = new Vector3(m_grid.cellWidth*(i-1),0);
			item.setVipInfo(entry);
		}


		
		m_MaxWidth = (int)m_grid.cellWidth * (allLevels-1);

		// The callbacks are assigned, not added, so repeated Refresh calls do not stack them.
		m_ScrollView.onStoppedMoving=new UIScrollView.OnDragNotification(onStoppedMoving);
		m_ScrollView.onDragStarted = new UIScrollView.OnDragNotification(onDragStarted);
		m_ScrollView.onDragFinished = new UIScrollView.OnDragNotification(onDragFinished);

		ResetVipLevel ();
		//自动居中选中的VIP菜单
		StartCoroutine (sortScroll ());
		
	
	}

	private void onDragStarted (){
		isDraging = true;
	}
	private void onDragFinished (){
	}
	
	public void onStoppedMoving(){//停止移动时
		
		//计算当前展示的VIP级别
		int newValue = (int) ((m_MaxWidth - (m_ScrollView.transform.localPosition.x + 2695f))/m_grid.cellWidth);
		if (newValue != curLevel) {
			curLevel = newValue;
		}
		
		isDraging = false;
		
	}
	
	private void scroll(){
		
		ResetPosition();
	}
	
	IEnumerator sortScroll(){
		yield return new WaitForSeconds(0.1f);
		scroll ();
		yield return null;
	}

	public void FuncMoveLeft(){
		//移动时，手指坐标等于该位置，如果位置过多，则不在拖动
	
		if (isDraging) {
			onStoppedMoving();
		}

		// Flooring at 2 before the decrement keeps the lowest level at 1.
		if (curLevel <2) {
			curLevel = 2;
		}

		curLevel--;
		Vector3 target = new Vector3(2705-(curLevel-1)*m_grid.cellWidth,0,0);

		SpringPanel.Begin(m_ScrollView.gameObject,target,8);
	}
	public void FuncMoveRight(){
		if (isDraging) {
			onStoppedMoving();
		}
		// Capping at Count-2 before the increment keeps the highest level at Count-1.
		if (curLevel > IxvaZo.VipLevelInfo.Ins.vipLevelMap.Count-2) {
			curLevel = IxvaZo.VipLevelInfo.Ins.vipLevelMap.Count-2;
		}
		
		curLevel++;

		Vector3 target = new Vector3(2705-(curLevel-1)*m_grid.cellWidth,0,0);
		SpringPanel.Begin(m_ScrollView.gameObject,target,8);
	}

	public void UpdateEventNotation()
	{
		if (m_NewFirstPay != null) {
			// The first-pay marker is visible whenever ActivityVipGiftCompeleted returns true.
			m_NewFirstPay.gameObject.SetActive(Player.Ins.ActivityVipGiftCompeleted());
		}
	}


}
