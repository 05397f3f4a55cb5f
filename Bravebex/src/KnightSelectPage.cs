/*
 * Drives the knight selection screen: the viewed knight index lives in UIActorCtrl and is read and
 * written through ViewKnightIndex, so the scene and this page share one cursor. Entering the page
 * and every update call Refresh, which rebuilds the selection dots, gain labels, buttons and soul
 * stone progress from the player's knight list. Button handlers start network operations (change
 * active knight, enable by currency or soul stones), wait on them, and finish in callbacks that
 * navigate away and set m_Dirty. PageSave and PageLoad append and read the viewed index after the
 * base page's state.
 */
using UnityEngine;

public class KnightSelectPage : BasePage
{
	// Management
	public static new KnightSelectPage Ins = null;
	public override void Awake()
	{
		base.Awake();
		Ins = this;
	}

	public string MSG_TIP_UNLOCK = string.Empty;

	// Start Data
	private int ViewKnightIndex
	{
		get { return UIActorCtrl.Ins.ViewIndex; }
		set { UIActorCtrl.Ins.ViewIndex = value; }
	}
	/// <summary>
	/// Appends the index and a comma to the base text, e.g. base text "A" with index 2 gives "A2,".
	/// </summary>
	public override string PageSave()
	{
		string Head = base.PageSave();
		Head += ViewKnightIndex.ToString();
		Head += ","; // Separate
		return Head;
	}
	/// <summary>
	/// Reads from start up to the next comma that PageSave wrote and returns the position just past
	/// it, so a caller can keep reading further fields from the same string.
	/// </summary>
	public override int PageLoad(string str, int start = 0)
	{
		start = base.PageLoad(str, start);
		int sepDis = str.IndexOf(',', start);
		ViewKnightIndex = int.Parse(str.Substring(start, sepDis - start));
		return sepDis + 1;
	}
	// Fetch Data
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		Refresh(null);
	}
	/// <summary>
	/// Refreshing on every update keeps the page in step with changes made elsewhere, such as the
	/// index moved by UIActorCtrl or asset counts changed by finished operations.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		Refresh(null);
	}
	public override void Refresh(PageEvent p)
	{
		base.Refresh(p);

		IxvaZo.KnightData CurrentKnight = IxvaZo.Player.Ins.Asset.Knights[ViewKnightIndex];
		int EnabledKnightCount = IxvaZo.Player.Ins.Asset.KnightEnabled;

		// Exactly one dot, the one at the viewed index, shows its Enabled object; all others show
		// Disabled.
		for (int i = 0; i < SelectionPoints.Length; ++i)
		{
			if (i == ViewKnightIndex)
			{
				SelectionPoints[i].Enabled.SetActive(true);
				SelectionPoints[i].Disabled.SetActive(false);
			}
			else
			{
				SelectionPoints[i].Enabled.SetActive(false);
				SelectionPoints[i].Disabled.SetActive(true);
			}
		}

		m_AttackGainLabel.text = UIUtilities.ValueToString(CurrentKnight.GetKnightLobbyDamageGain(), UIUtilities.NumericFormat.Percent);
		m_ScoreGainLabel.text = UIUtilities.ValueToString(CurrentKnight.GetKnightLobbyScoreGain(), UIUtilities.NumericFormat.Percent);
		m_KnightCountLabel.text = string.Format(m_KnightCountText, EnabledKnightCount.ToString());

		// A SoulStoneEnableCost of -1 means the knight has no enable conditions, so select, soul
		// stone and detail widgets are all hidden and the description and badges below are left
		// untouched.
		if (CurrentKnight.SoulStoneEnableCost == -1)
		{
			// no enable conditions
			m_SelectButtonGo.SetActive(false);
			m_SoulStoneGo.SetActive(false);
			m_ViewDetailGo.SetActive(false);
		}
		else
		{
			m_SelectButtonGo.SetActive(true);
			m_ViewDetailGo.SetActive(true);

			if (CurrentKnight.Enabled)
			{
				// 启用状态
				m_ViewDetailButton.gameObject.SetActive(true);

				m_SoulStoneGo.SetActive(false);
				if (IxvaZo.Player.Ins.Asset.ActiveKnightIndex == ViewKnightIndex)
				{
					m_SelectButton.LabelText = m_AvailableText;
					m_ActivePlayer.enabled = true;
				}
				else
				{
					m_SelectButton.LabelText = m_AvailableText;
					m_ActivePlayer.enabled = false;
				}
			}
			else
			{
				// 未启用状态
				m_ViewDetailButton.gameObject.SetActive(false);

				m_ActivePlayer.enabled = false;

				// 原因显示
				if (CurrentKnight.CurrencyEnableCost > 0)
				{
					string CommerceText = string.Format(m_ToBuyText, CurrentKnight.CurrencyEnableCost, FendaTix.ModelHub.Ins.GetName(CurrentKnight.CurrencyEnableId));
					m_SelectButton.LabelText = CommerceText;
				}
				else
				{
					m_SelectButton.LabelText = m_ToLotteryText;
				}

				m_SoulStoneGo.SetActive(true);
				IxvaZo.ICountable soulStone = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.ICountable>(CurrentKnight.SoulStoneId);
				// Shows owned over needed, e.g. "30/50", and the slider value is 30/50 = 0.6;
				// owning 80 of 50 clamps the slider to 1.0.
				m_SoulStoneLabel.text = soulStone.Number + "/" + CurrentKnight.SoulStoneEnableCost;
				m_SoulStoneSlider.value = Mathf.Min(1.0f, (float)(soulStone.Number) / (float)(CurrentKnight.SoulStoneEnableCost));

				// The activate object shows only when the player holds at least the enable cost in
				// soul stones; otherwise the pick object shows, which leads to
				// OnFindSoulStoneClicked.
				if (IxvaZo.Player.Ins.Asset.Exist(CurrentKnight.SoulStoneId, CurrentKnight.SoulStoneEnableCost))
				{
					// 可以进入启用状态
					m_SoulStonePick.SetActive(false);
					m_SoulStoneActivate.SetActive(true);
				}
				else
				{
					// 不可进入启用状态
					m_SoulStonePick.SetActive(true);
					m_SoulStoneActivate.SetActive(false);
				}
			}

			m_KnightDescLabel.text = UIUtilities.ParseNewLine(CurrentKnight.Desc);

			// The detail badge lights only for an enabled knight with a nonzero pending operation
			// mask.
			m_ViewDetailButton.HasNewEvent = CurrentKnight.Enabled && CurrentKnight.GetPendingOpMask() != 0;
			int UnEnableForBuyPending = 0;
			// Collects the ByCurrency bit of the pending masks of every other knight that is still
			// disabled; the viewed knight is skipped by ProtoID. Any such bit lights the
			// move-right badge.
			foreach (IxvaZo.KnightData kd in IxvaZo.Player.Ins.Asset.Knights)
			{
				if (kd.ProtoID == CurrentKnight.ProtoID || kd.Enabled)
				{
					continue;
				}
				UnEnableForBuyPending |= kd.GetPendingOpMask() & (int)IxvaZo.KnightData.EnableOp.EEnableMethod.ByCurrency;
			}
			m_MoveRight.HasNewEvent = UnEnableForBuyPending != 0;
		}
	}

	#region Helper Class
	[System.Serializable]
	public struct Points
	{
		public GameObject Enabled;
		public GameObject Disabled;
	}
	#endregion

	#region Fields
	// Knight show
	public UILabel m_KnightDescLabel;

	// Gainings
	public UILabel m_AttackGainLabel;
	public string m_AttackGainText;

	public UILabel m_ScoreGainLabel;
	public string m_ScoreGainText;

	public UILabel m_CoinGainLabel;
	public string m_CoinGainText;

	public UILabel m_KnightCountLabel;
	public string m_KnightCountText;

	public FuncButton m_ViewDetailButton;

	public GameObject m_ViewDetailGo;

	public FuncButton m_SelectButton;

	public UISprite m_ActivePlayer;

	public string m_AvailableText;

	public string m_CurrentlyUsingText;

	public string m_ToBuyText;

	public string m_ToLotteryText;

	// Enable
	public GameObject m_SelectButtonGo;

	public GameObject m_SoulStoneGo;

	public UISlider m_SoulStoneSlider;
	public UILabel m_SoulStoneLabel;

	public GameObject m_SoulStoneActivate;

	public GameObject m_SoulStonePick;

	public FuncButton m_MoveLeft;
	public FuncButton m_MoveRight;

	public Points[] SelectionPoints;
	#endregion

	#region Callbacks
	// Button Events

	public void OnClickSelect()
	{
		IxvaZo.KnightData CurrentKnight = IxvaZo.Player.Ins.Asset.Knights[ViewKnightIndex];

		if (CurrentKnight.Enabled)
		{
			// Every enabled knight except ProtoID 20001 can be chosen only after battlefield
			// 101010 reports Completed; otherwise a tip names that field through MSG_TIP_UNLOCK
			// and nothing else happens.
			if (CurrentKnight.ProtoID != 20001 && IxvaZo.BattleUtilities.GetFieldEnterState(101010) != IxvaZo.EEnterable.Completed)
			{
				FendaTix.BattleField field = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(101010);
				TipsBox.Show(string.Format(MSG_TIP_UNLOCK, field.Name));
				return;
			}
			if (IxvaZo.Player.Ins.Asset.ActiveKnightIndex != ViewKnightIndex)   //change
			{
				IxvaZo.QsNetOperation op = new IxvaZo.KnightData.ChangeActiveKnight(ViewKnightIndex);
				op.Execute();
				WaitOperation(op, ChangeKnightCallback, true);
			}
			else
			{
				// No change, return
				this.PageManager.GoBack(null);
			}
		}
		else
		{
			// A disabled knight with a currency enable id is bought directly; one without it sends
			// the player to the store page with event 0. This test uses CurrencyEnableId while
			// Refresh chooses the label by CurrencyEnableCost.
			if (CurrentKnight.CurrencyEnableId != -1) // Buy
			{
				IxvaZo.QsNetOperation op = new IxvaZo.KnightData.EnableOp(CurrentKnight, IxvaZo.KnightData.EnableOp.EEnableMethod.ByCurrency);
				op.Execute();
				WaitOperation(op, EnableDoneCallback, true);
			}
			else // go to lottery
			{
				m_PageManager.PushTo(StorePage.Ins, new PageEvent(0));
			}
		}
		m_Dirty = true;
	}

	/// <summary>
	/// On error the exception handler receives this same callback; on success the page returns and
	/// reports the new knight type as the one-based index, e.g. index 0 is sent as "1".
	/// </summary>
	protected void ChangeKnightCallback(IxvaZo.IOperation op)
	{
		if (op.Result.HasError)
		{
			HandleCommonException(op, ChangeKnightCallback);
		}
		else
		{
			m_Dirty = true;
			this.PageManager.GoBack(null);
			string knightType = string.Format("{0}", ViewKnightIndex + 1);
			ChannelSDKManage.Tracker.TrackUserInfoUpdate(VALMETOTracker.UserInfoType.UserKnightType, knightType);
		}
	}

	/// <summary>
	/// After a successful enable, by currency or by soul stones, the character show page opens for
	/// the newly enabled knight's ProtoID.
	/// </summary>
	private void EnableDoneCallback(IxvaZo.IOperation op)
	{
		if (op.Result.IsAllRight)
		{
			CharacterShowPage.Ins.ProtoId = IxvaZo.Player.Ins.Asset.Knights[ViewKnightIndex].ProtoID;
			m_PageManager.PushTo(CharacterShowPage.Ins);
			m_Dirty = true;
		}
		else
		{
			HandleCommonException(op, EnableDoneCallback);
		}
	}

	// 魂石集齐时打开的按钮
	public void OnClickSoulStoneActivate()
	{
		// The activate button is only shown for disabled knights, so an enabled knight here is
		// logged as an error and no operation starts.
		IxvaZo.KnightData CurrentKnight = IxvaZo.Player.Ins.Asset.Knights[ViewKnightIndex];

		if (!CurrentKnight.Enabled)
		{
			IxvaZo.QsNetOperation op = new IxvaZo.KnightData.EnableOp(CurrentKnight, IxvaZo.KnightData.EnableOp.EEnableMethod.BySoulStone);
			op.Execute();
			WaitOperation(op, EnableDoneCallback, true);
		}
		else
		{
			Debug.LogError("Something wrong");
		}
		m_Dirty = true;
	}

	/// <summary>
	/// Reads the index straight from UIActorCtrl and looks up StarUpCostId. The pick pop-up opens
	/// only when that model exists, lists at least one drop battle and PropPickPage is loaded;
	/// otherwise the click does nothing.
	/// </summary>
	public void OnFindSoulStoneClicked()
	{
		IxvaZo.KnightData CurrentKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];

		FendaTix.IPickableModel cost = FendaTix.ModelHub.Ins.GetModel<FendaTix.IPickableModel>(CurrentKnight.StarUpCostId);

		if (cost != null && cost.DropBattleIds != null && cost.DropBattleIds.Length > 0 && PropPickPage.Ins != null)
		{
			this.PageManager.PopUp(PropPickPage.Ins, new PageEvent(CurrentKnight.StarUpCostId));
		}
	}



	public void OnClickViewDetails()
	{
		IxvaZo.KnightData CurrentKnight = IxvaZo.Player.Ins.Asset.Knights[ViewKnightIndex];

		// A disabled knight has no detail page; the tip text is the description of an error built
		// from the knight's ProtoID and the BySoulStone method.
		if (!CurrentKnight.Enabled)
		{
			ShowTips(new IxvaZo.QsError(IxvaZo.ERROR_TYPE.UNKNOWN, (uint)(CurrentKnight.ProtoID), (uint)IxvaZo.KnightData.EnableOp.EEnableMethod.BySoulStone).Description);
		}
		else
		{
			m_PageManager.PushTo(KnightInfoPage.Ins, new PageEvent());
		}
	}
	/// <summary>
	/// Clicks are ignored while UIActorCtrl is still moving focus. Adding the count before the
	/// modulo wraps backwards, e.g. index 0 with 4 knights gives (0 - 1 + 4) % 4 = 3.
	/// </summary>
	public void OnClickMoveToPrev()
	{
		if(UIActorCtrl.Ins.FocusChanging)
		{
			return;
		}
		m_Dirty = true;
		int knightKindCount = IxvaZo.Player.Ins.Asset.Knights.Count;
		ViewKnightIndex = (ViewKnightIndex - 1 + knightKindCount) % knightKindCount;
	}
	/// <summary>
	/// Wraps forward, e.g. index 3 with 4 knights gives (3 + 1) % 4 = 0.
	/// </summary>
	public void OnClickMoveToNext()
	{
		if(UIActorCtrl.Ins.FocusChanging)
		{
			return;
		}
		m_Dirty = true;
		int knightKindCount = IxvaZo.Player.Ins.Asset.Knights.Count;
		ViewKnightIndex = (ViewKnightIndex + 1) % knightKindCount;
	}
	#endregion
}
