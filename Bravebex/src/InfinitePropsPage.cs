/*
 * Shows the endless-mode prop store and starts the endless battle. On each entry the grid is
 * emptied and refilled with one item per trade in store 50005. OnEnterLevel then either calls the
 * OnBuyPropDone hook or enters the battle. The battle callback applies owned props as buffs and
 * loads the main game scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;
using FendaTix;
using Random = UnityEngine.Random;

public class InfinitePropsPage : BasePage
{
    // Add a connect point with QuickChoiceItemCtrl
    public delegate void BuyPropDoneDelegate();
    public BuyPropDoneDelegate OnBuyPropDone;

    public PropStoreItemCtrl m_ItemPrefab;
    public UIGrid m_Container;

	/// <summary>
	/// Set in Awake so other pages can reach this one, as InfiniteRankingPage does.
	/// </summary>
	public static InfinitePropsPage Ins = null;

	public override void Awake()
	{
		base.Awake();
		Ins = this;
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		RemoveItems(m_Container);

		var trades = TradeHub.Ins.GetByStoreId(50005);

		AddItems(m_Container, trades);
	}

	protected override void OnEnterEnd()
	{
		base.OnEnterEnd();
		UIPanel panel = GetComponentInParent<UIPanel>();
		panel.SetDirty();
	}

	private void RemoveItems(UIGrid grid)
	{
		// Children are gathered into a list first, so the destroy loop below does not walk the
		// grid transform while its children are detached and removed.
		List<GameObject> children = new List<GameObject>();

		foreach (Transform child in grid.transform)
		{
			children.Add(child.gameObject);
		}

		grid.transform.DetachChildren();

		foreach (GameObject child in children)
		{
			grid.RemoveChild(child.transform);
			NGUITools.Destroy(child);
		}
	}

	private void AddItems(UIGrid grid, IEnumerable<TradeData> trades)
	{
		foreach (TradeData t in trades)
		{
			GameObject clone = NGUITools.AddChild(grid.gameObject, m_ItemPrefab.gameObject);
			PropStoreItemCtrl itemCtrl = clone.GetComponent<PropStoreItemCtrl>();

			// Trades whose target id is 71000 are marked as random items; every other trade is a
			// direct trade.
			if(t.TarId == 71000)
				itemCtrl.m_TradeType = PropStoreType.Random;
			else
				itemCtrl.m_TradeType = PropStoreType.Trade;

			itemCtrl.m_PropTrade = t;
			itemCtrl.m_StorePage = this;
			itemCtrl.m_GridAligner = grid;

		}
	}

	void EnterBattleCallback(IOperation op)
	{
		if (op.Result.HasError)
		{
			// On failure the error goes to the common handler together with this callback, and no
			// props or scene changes are applied.
			HandleCommonException(op, EnterBattleCallback);
			return;
		}

		RootScene.PropBuffItemContainer.ClearAllBuffProp();

        // 应用道具
        List<IGameProperty> buffs = Player.Ins.Asset.GetObjects(QsType.EndlessProps);
        foreach (IGameProperty data in buffs)
        {
            EndlessPropData prop = data as EndlessPropData;

            // Only props with a positive count become in-game buffs, and any earlier buffs are
            // cleared first.
            if (prop.Number > 0)
            {
                RootScene.PropBuffItemContainer.AddBuffProp(prop, prop.InGameBuff);
            }
        }

		PageManager.Save((int)GlobalData.ESaveItem.CurrentProp);
		BattleField field = ModelHub.Ins.GetModel<BattleField>(105001);
		RootScene.CurrentLevelID = field.InGameLevelID;
		RootScene.CurrentSceneMode = field.InGameSceneMode;

		RedirectScene.LoadLevel(RedirectScene.SceneName.MainGame);
	}

	void StartBattle()
	{
		BattleField field = ModelHub.Ins.GetModel<BattleField>(105001);
		QsNetOperation op = new OpBattleEnter(field.ProtoID);
		op.Execute();
		WaitOperation(op, EnterBattleCallback);
	}

	public void OnEnterLevel()
	{
		if (DownloadSplitBundlesPage.CheckSplitBundlesFileExists() == false)
        {
            PageManager.PopUp(DownloadSplitBundlesPage.Ins);
			return;
        }

        // A set hook replaces starting the battle. InfiniteRankingPage clears the hook before
        // opening this page, so that path always calls StartBattle.
        if (OnBuyPropDone != null)
        {
            OnBuyPropDone();
        }
        else
        {
            StartBattle();
        }
	}
}
