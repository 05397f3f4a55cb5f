/*
 * Shows the endless-mode ranking as two recycled lists, near-by and best, plus today's coin and
 * chest totals against their daily limits. On entry it first syncs rankings if they changed.
 * PageContentInit then sizes each list and positions it: the near-by list around the player and
 * the best list at the top. SetRange stores a start index for each list, and the item callbacks
 * turn the grid's index into a list index from that start.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

public class InfiniteRankingPage : TabbedPage
{
    public static InfiniteRankingPage Ins;

    /// <summary>
    /// Most item objects kept per list; longer lists are scrolled by reusing these objects.
    /// </summary>
    public int WrapItemCnt = 5;

	public UILabel		m_CoinLimitLabel;
	public UILabel		m_ChestLimitLabel;

	public RedirectButton   m_PvpButton;

	public RankingItemCtrl m_ItemPrefab;
	public UIBetterGrid m_WrapContent_NearBy;
	public UIBetterGrid m_WrapContent_Best;
	private UIScrollView m_ScrollView_NearBy;
	private UIScrollView m_ScrollView_Best;
	int StartIndex_NearBy;
	int StartIndex_Best;

	public static bool FirstOpen = true;

	public override void Awake()
	{
		base.Awake();
		Ins = this;

		m_WrapContent_NearBy.onInitializeItem = OnInitializeItem_NearBy;
		m_WrapContent_Best.onInitializeItem = OnInitializeItem_Best;
		m_ScrollView_NearBy = NGUITools.FindInParents<UIScrollView>(m_WrapContent_NearBy.gameObject);
		m_ScrollView_Best = NGUITools.FindInParents<UIScrollView>(m_WrapContent_Best.gameObject);
	}

	public override void OnEnter(PageEvent p)
	{
		base.OnEnter(p);
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		// Do Sync Ranking Operation 
		if (Player.Ins.Rankings.RankChanged)
		{
			// The near-by list stays hidden until the sync finishes and WrapListInit turns it back
			// on.
			m_WrapContent_NearBy.gameObject.SetActive(false);
			QsNetOperation op = new OpRankSync(false);
			op.Execute();
			WaitOperation(op, OnSyncRankingDone);
		}
		else
		{
			PageContentInit();
		}

		Refresh();
	}

	void OnInitializeItem_NearBy(GameObject go, int wrapIndex, int realIndex)
	{
		// The grid index is negated and offset by the start index, so grid index 0 shows entry
		// StartIndex_NearBy and lower grid indexes walk further down the list. Indexes outside the
		// list leave the item unchanged.
		realIndex = -realIndex;
		realIndex += StartIndex_NearBy;

		if (realIndex < 0 || realIndex >= Player.Ins.Rankings.NearBy.Count)
		{
			return;
		}

		RankingItemCtrl itemCtrl = go.GetComponent<RankingItemCtrl>();
		itemCtrl.m_HoldPage = this;
		itemCtrl.m_RankingData = Player.Ins.Rankings.NearBy[realIndex];
		itemCtrl.Refresh();
	}

	void OnInitializeItem_Best(GameObject go, int wrapIndex, int realIndex)
	{
		realIndex = -realIndex;
		realIndex += StartIndex_Best;

		if (realIndex < 0 || realIndex >= Player.Ins.Rankings.Best.Count)
		{
			return;
		}

		RankingItemCtrl itemCtrl = go.GetComponent<RankingItemCtrl>();
		itemCtrl.m_HoldPage = this;
		itemCtrl.m_RankingData = Player.Ins.Rankings.Best[realIndex];
		itemCtrl.Refresh();
	}

	enum ECursorPos
	{
		Zero,
		KeepLastPos,
		MyPosition,
	}

	/// <summary>
	/// With m as the list's last index, the grid runs from startIdx - m to startIdx, which the item
	/// callbacks map back to entries m down to 0, so the whole list is reachable. For example, 20
	/// entries with the player at 18 give startIdx 17. That is past 19 - 3, so the view pins to the
	/// bottom, and with 5 items startIdx becomes 15, showing entries 15 to 19.
	/// </summary>
	private void SetRange(int minIndex, int maxIndex, int startIdx, UIBetterGrid wrapContent, UIScrollView scrollView, ref int StartPos)
	{
		if (startIdx < 0)
		{
			startIdx = 0;
		}

		int wrapCount = wrapContent.transform.childCount;
		int WrapItemThreshold = 3;
		// Lists with fewer than four entries always start at the top.
		if (maxIndex < WrapItemThreshold)
		{
			scrollView.contentPivot = UIWidget.Pivot.Top;
			startIdx = 0;
		}
		else if (startIdx > maxIndex - WrapItemThreshold)
		{
			scrollView.contentPivot = UIWidget.Pivot.Bottom;
			startIdx = maxIndex - wrapCount + 1;
		}
		else
		{
			scrollView.contentPivot = UIWidget.Pivot.Top;
		}

		wrapContent.maxIndex = startIdx;
		wrapContent.minIndex = startIdx - maxIndex;
		StartPos = startIdx;
	}

	private void Refresh()
	{
		m_PvpButton.HasNewEvent = PvpData.Ins.Records.Any(x=>x.State==PvpRecord.EState.PendingView);

		BattleMode field = ModelHub.Ins.GetModel<BattleMode>(100003);

		// Adventure is infinite battle field
		int coin = Statistics.Ins.NumCoins.Adventure.TdyAcc;
		// Totals above the limit are clamped for display, so 1200 coins against a limit of 1000
		// shows 1000/1000.
		if (coin > field.DailyCoinLimit)
		{
			coin = field.DailyCoinLimit;
		}

		int chest = Statistics.Ins.NumChests.Adventure.TdyAcc;
		chest = chest > field.DailyChestLimit ? field.DailyChestLimit : chest;

		m_CoinLimitLabel.text = coin + @"/" + field.DailyCoinLimit;
		m_ChestLimitLabel.text = chest + @"/" + field.DailyChestLimit;
	}

	private void PageContentInit()
	{
		Refresh();

		WrapListInit(m_WrapContent_NearBy, m_ScrollView_NearBy, Player.Ins.Rankings.NearBy, ECursorPos.MyPosition, ref StartIndex_NearBy);
		WrapListInit(m_WrapContent_Best, m_ScrollView_Best, Player.Ins.Rankings.Best, ECursorPos.Zero, ref StartIndex_Best);
	}


	protected override void OnTabSwitched(int fromIdx, int toIdx)
	{
		// Both tabs rebuild both lists in the same way.
		if (toIdx == 1)
		{
			WrapListInit(m_WrapContent_NearBy, m_ScrollView_NearBy, Player.Ins.Rankings.NearBy, ECursorPos.MyPosition, ref StartIndex_NearBy);
			WrapListInit(m_WrapContent_Best, m_ScrollView_Best, Player.Ins.Rankings.Best, ECursorPos.Zero, ref StartIndex_Best);
		}
		else
		{
			WrapListInit(m_WrapContent_NearBy, m_ScrollView_NearBy, Player.Ins.Rankings.NearBy, ECursorPos.MyPosition, ref StartIndex_NearBy);
			WrapListInit(m_WrapContent_Best, m_ScrollView_Best, Player.Ins.Rankings.Best, ECursorPos.Zero, ref StartIndex_Best);
		}
	}

	private void WrapListInit(UIBetterGrid wrapContent, UIScrollView scrollView, List<RankData> Rank, InfiniteRankingPage.ECursorPos cursor, ref int StartPos)
	{
		// The grid is brought to min(WrapItemCnt, entries) items: extra items are destroyed from
		// position count onward, and missing ones are cloned from the prefab.
		int count = Mathf.Min(WrapItemCnt, Rank.Count);
		Transform go = wrapContent.transform;
		int goChildCount = go.childCount;
		if (count < goChildCount)
		{
			for (int i = count; i < goChildCount; ++i)
			{
				NGUITools.Destroy(go.GetChild(count).gameObject);
			}
		}
		else if (count > goChildCount)
		{
			for (int i = goChildCount; i < count; ++i)
			{
				NGUITools.AddChild(wrapContent.gameObject, m_ItemPrefab.gameObject);
			}
		}

		if (cursor == ECursorPos.MyPosition)
		{
			int idx = Rank.FindIndex(x => x.RoleID == Player.Ins.PlayerID);
			// Starting one row above the player keeps the previous row visible. When the player is
			// not listed, FindIndex returns -1 and SetRange clamps the start to 0.
			SetRange(0, Rank.Count - 1, idx - 1, wrapContent, scrollView, ref StartPos);
			wrapContent.gameObject.SetActive(true);
			wrapContent.ResetPosition();
		}
		else if (cursor == ECursorPos.Zero)
		{
			SetRange(0, Rank.Count - 1, 0, wrapContent, scrollView, ref StartPos);
			wrapContent.gameObject.SetActive(true);
			wrapContent.ResetPosition();
		}
		else if (cursor == ECursorPos.KeepLastPos)
		{
			wrapContent.gameObject.SetActive(true);
		}
	}

	void OnSyncRankingDone(IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			PageContentInit();
		}
		else
		{
			HandleCommonException(op, OnSyncRankingDone);
			return;
		}
	}

	public void OnStartBattleClicked()
	{
		// Clearing the hook makes the props page's level entry start the battle itself.
		InfinitePropsPage.Ins.OnBuyPropDone = null;
		m_PageManager.PushTo(InfinitePropsPage.Ins);
	}
}
