/*
 * Lets the player page through every pet, choose the active one, unlock locked pets and open a
 * pet's details. The viewed pet is the shared UIActorCtrl.Ins.ViewIndex, which the arrow handlers
 * move in a ring and PetInfoPage also reads; it is saved to and restored from the page string.
 * Button handlers start network operations and wait on them with callbacks that set the dirty flag
 * or pass errors on. Refresh rebuilds the dots, gain labels, button states and soul stone
 * progress, and runs on every update.
 */
using UnityEngine;
using IxvaZo;
using FendaTix;

public class PetSelectPage : BasePage 
{
	/// <summary>
	/// Backed by UIActorCtrl.Ins, so changing it here also changes the pet shown by other pages
	/// that read that index.
	/// </summary>
	protected int ViewPetIndex
	{
		get
		{
			return UIActorCtrl.Ins.ViewIndex;
		}
		set
		{
			UIActorCtrl.Ins.ViewIndex = value;
		}
	}
	
	public override string PageSave()
	{
		//保存明细界面
		string str = base.PageSave();
		str += ViewPetIndex.ToString();
		str += ",";
		return str;
	}
	
	public override int PageLoad(string str, int start = 0)
	{
		//加载明细界面，并把数据带入到角色展示的
		start = base.PageLoad(str, start);
		// Reads up to the next comma and returns the index just past it, mirroring PageSave.
		int iEnd = str.IndexOf(',', start);
		ViewPetIndex = int.Parse(str.Substring(start, iEnd - start));
		return iEnd + 1;
	}
	
	public override void Awake()
	{
		base.Awake ();
		Ins = this;
	}
	
	protected override void OnExitEnd()
	{
		base.OnExitEnd ();
		
	}

	protected override void OnEnterBegin()
	{
		base.OnEnterBegin ();
		Refresh( null );
	}
	
	
	protected override void OnUpdate()
	{
		base.OnUpdate ();
		// Redraws on every update, not only when the dirty flag is set.
		Refresh( null );
	}
	
	public override void OnExit(PageEvent p)
	{
		base.OnExit (p);
	}
	
	protected void ChangePetCallback( IOperation op )
	{
		if( op.Result.HasError )
		{
			HandleCommonException( op, ChangePetCallback );
			return;
		}
		
		m_Dirty = true;
	}
	
	public void OnClickSelect()
	{
		PetData pet = Player.Ins.Asset.Pets[ ViewPetIndex ];
		// An unlocked pet toggles: choosing an inactive pet makes it active, while choosing the
		// active one sends -1 to the change operation. A locked pet with a currency cost is
		// bought; otherwise the store page opens with IntParam 0.
		if( pet.Enabled )
		{
			if( Player.Ins.Asset.ActivePetIndex != ViewPetIndex )
			{
				QsNetOperation netOp = new PetData.ChangeActivePet( ViewPetIndex );
				netOp.Execute();
				WaitOperation( netOp, ChangePetCallback, true );
			}
			else
			{
				QsNetOperation netOp = new PetData.ChangeActivePet( -1 );
				netOp.Execute();
				WaitOperation( netOp, ChangePetCallback, true );
			}
		}
		else if( pet.CurrencyEnableCost != -1 ) 
		{
			QsNetOperation netOp = new PetData.EnableOp( pet, PetData.EnableOp.EEnableMethod.ByCurrency );
			netOp.Execute();
			WaitOperation( netOp, EnableDoneCallback, true );
		}
		else
		{
			PageEvent e = new PageEvent();
			e.IntParam = 0;
			m_PageManager.PushTo( StorePage.Ins, e );
		}
		
		m_Dirty = true;
	}
	
	void EnableDoneCallback( IOperation op )
	{
		if( op.Result.IsAllRight )
		{
			// Show the pet
			CharacterShowPage.Ins.ProtoId = Player.Ins.Asset.Pets[ ViewPetIndex ].ProtoID;
			m_PageManager.PushTo( CharacterShowPage.Ins, null );
			
			// Refresh page
			m_Dirty = true;
		}
		else
		{
			HandleCommonException( op, EnableDoneCallback );
		}
	}
	
	public void OnClickSoulStoneActivate()
	{
		PetData pet = Player.Ins.Asset.Pets[ ViewPetIndex ];
		if( pet.Enabled )
		{
			// Soul stone activation only starts an operation for a locked pet; for an unlocked one
			// it only logs an error.
			Debuger.LogError( "Something wrong" );
		}
		else
		{
			QsNetOperation netOp = new PetData.EnableOp( pet, PetData.EnableOp.EEnableMethod.BySoulStone );
			netOp.Execute();
			WaitOperation( netOp, EnableDoneCallback, true );
		}
		
		m_Dirty = true;
	}
	
	public void OnFindSoulStoneClicked()
	{
		PetData pet = Player.Ins.Asset.Pets[ ViewPetIndex ];
		// Looks up the drop model by StarUpCostId and opens the pick popup only when that model
		// lists drop battles.
		IPickableModel model = ModelHub.Ins.GetModel<IPickableModel>( pet.StarUpCostId );
		if( model != null && model.DropBattleIds != null && model.DropBattleIds.Length > 0 )
		{
			if( PropPickPage.Ins != null )
			{
				PageManager.PopUp( PropPickPage.Ins, new PageEvent( pet.StarUpCostId ) );
				return;
			}
		}
	}
	
	public void OnClickViewDetails()
	{
		// Error if not enabled
		PetData pet = Player.Ins.Asset.Pets[ ViewPetIndex ];
		// A locked pet shows an error tip built from its proto id instead of opening the info
		// page.
		if( ! pet.Enabled )
		{
			ShowTips( new QsError( (int)ErrorLevel.Error, pet.ProtoID, (int)EErrorReason.PetNotEnabled ).Description );
			return;
		}
		
		m_PageManager.PushTo( PetInfoPage.Ins, new PageEvent() );
	}
	
	public void OnClickMoveToPrev()
	{
		// Ignore if animating
		if( UIActorCtrl.Ins.FocusChanging )
			return;
		
		// Refresh next page firstly
		m_Dirty = true;
		
		int cnt = Player.Ins.Asset.Pets.Count;
		// Adding cnt before the modulo keeps the result non-negative: with 4 pets, index 0 wraps
		// to 3.
		ViewPetIndex = ( ViewPetIndex - 1 + cnt ) %  cnt;
	}
	
	public void OnClickMoveToNext()
	{
		// Ignore if animating
		if( UIActorCtrl.Ins.FocusChanging )
			return;
		
		// Refresh next page firstly
		m_Dirty = true;
		
		int cnt = Player.Ins.Asset.Pets.Count;
		// Wraps past the last pet back to 0, e.g. index 3 of 4 becomes 0.
		ViewPetIndex = ( ViewPetIndex + 1 ) % cnt;
	}
	
	public override void Refresh(PageEvent p)
	{
		base.Refresh (p);
		
		PetData pet = Player.Ins.Asset.Pets[ ViewPetIndex ];
		// This count feeds only the pet count label; the arrow handlers use Pets.Count instead.
		int cnt = Player.Ins.Asset.PetEnabled;
		// Points
		for( int i = 0; i < SelectionPoints.Length; i++ )
		{
			if( i == ViewPetIndex )
			{
				SelectionPoints[i].Enabled.SetActive( true );
				SelectionPoints[i].Disabled.SetActive( false );
			}
			else
			{
				SelectionPoints[i].Enabled.SetActive( false );
				SelectionPoints[i].Disabled.SetActive( true );
			}
		}
		
		// Character show
		CharacterShowPage.Ins.ProtoId = Player.Ins.Asset.Pets[ ViewPetIndex ].ProtoID;
		
		// Character Gain Info
		KnightData ache = Player.Ins.Asset.ActiveKnight;
		m_AttackGainLabel.text = UIUtilities.ValueToString( ache.GetPetLobbyDamageGain(), UIUtilities.NumericFormat.Percent );	// attack gain
		m_ScoreGainLabel.text = UIUtilities.ValueToString( ache.GetPetLobbyScoreGain(), UIUtilities.NumericFormat.Percent );	// score gain
		m_PetCountLabel.text = string.Format( m_PetCountText, cnt.ToString() );
		
		// Handle event status per application
		int iIconMask = 0;
		// Collects bit 1 of the pending mask from every locked pet other than the viewed one, so
		// the right arrow is flagged when any of them has that bit set.
		foreach( PetData temp in Player.Ins.Asset.Pets )
		{
			if(( temp.ProtoID != pet.ProtoID ) && ( !temp.Enabled ))
			{
				iIconMask |= (temp.GetPendingOpMask() & 1);
			}
		}
		
		m_MoveRight.HasNewEvent = ( iIconMask != 0 );

		// View pet button if possible
		if( pet.SoulStoneEnableCost == -1 )
		{
			m_SelectButtonGo.SetActive( false );
			m_SoulStoneGo.SetActive( false );
			m_ViewDetailGo.SetActive( false );
		}
		else
		{
			m_SelectButtonGo.SetActive( true );
			m_ViewDetailGo.SetActive( true );
			
			if( pet.Enabled )
			{
				m_ViewDetailButton.gameObject.SetActive( true );
				m_SoulStoneGo.SetActive( false );
				
				// Both branches set the same label text; only the active marker differs.
				if( Player.Ins.Asset.ActivePetIndex == ViewPetIndex )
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
				m_ViewDetailButton.gameObject.SetActive( false );
				m_SoulStoneGo.SetActive( true );
				m_ActivePlayer.enabled = false;
				
				// A positive currency id shows the buy text filled with the cost and the currency
				// name; otherwise the lottery text is shown.
				if( pet.CurrencyEnableId > 0 )
				{
					string showText = string.Format( m_ToBuyText,
					                                pet.CurrencyEnableCost,
					                                ModelHub.Ins.GetName( pet.CurrencyEnableId ) );
					m_SelectButton.LabelText = showText;
				}
				else
				{
					m_SelectButton.LabelText = m_ToLotteryText;
				}
				
				
				ICountable count = Player.Ins.Asset.GetObject<ICountable>( pet.SoulStoneId );
				m_SoulStoneLabel.text = count.Number + "/" + pet.SoulStoneEnableCost;
				// Progress is owned stones over the unlock cost, capped at 1, so 10 stones against
				// a cost of 40 gives 0.25.
				m_SoulStoneSlider.value = Mathf.Min( 1.0f, (float)count.Number / pet.SoulStoneEnableCost );
				
				
				// Activate replaces pick once the player holds the full unlock cost.
				if( Player.Ins.Asset.Exist( pet.SoulStoneId, pet.SoulStoneEnableCost ) )
				{
					m_SoulStonePick.SetActive( false );
					m_SoulStoneActivate.SetActive( true );
				}
				else
				{
					m_SoulStonePick.SetActive( true );
					m_SoulStoneActivate.SetActive( false );
				}
			}
			
			
			// Talent and description
			m_TalentLabel.text 		= UIUtilities.ParseNewLine( pet.TalentDesc );
			m_PetDescLabel.text 		= UIUtilities.ParseNewLine( pet.Desc );
			
			// Any pending bit on an unlocked pet flags the details button.
			m_ViewDetailButton.HasNewEvent = pet.Enabled && ( pet.GetPendingOpMask() != 0 );
		}
	}

	// ===================
	// Structures
	// ===================
	[System.Serializable]
	public struct Points
	{
		public GameObject Enabled;
		public GameObject Disabled;
	};
	
	// =========================
	// Instance
	// =========================
	public static PetSelectPage Ins = null;
	
	// =========================
	// Visible ones
	// =========================
	
	public Points[]					SelectionPoints;

	public UILabel					m_TalentLabel;
	public UILabel					m_PetDescLabel;
	public UILabel					m_AttackGainLabel;
	public string					m_AttackGainText;
	public UILabel					m_ScoreGainLabel;
	public string					m_ScoreGainText;
	public UILabel					m_CoinGainLabel;
	public string					m_CoinGainText;
	
	public UILabel					m_PetCountLabel;
	public string					m_PetCountText;
	
	public FuncButton				m_ViewDetailButton;
	public GameObject				m_ViewDetailGo;
	public FuncButton				m_SelectButton;
	public UISprite					m_ActivePlayer;
	public string					m_AvailableText;
	public string					m_CurrentlyUsingText;
	public string					m_ToBuyText;
	public string					m_ToLotteryText;
	public GameObject				m_SelectButtonGo;
	public GameObject				m_SoulStoneGo;
	public UISlider					m_SoulStoneSlider;
	public UILabel					m_SoulStoneLabel;
	public GameObject				m_SoulStoneActivate;
	public GameObject				m_SoulStonePick;
	
	public FuncButton				m_MoveLeft;
	public FuncButton				m_MoveRight;
}
