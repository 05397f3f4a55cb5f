/*
 * Shows the details of the pet at UIActorCtrl.Ins.ViewIndex and runs its normal and star upgrades.
 * On entry the page takes the pet from the player's pet list and fills every label, slider and
 * star from it. The upgrade buttons start network operations, and their callbacks set the dirty
 * flag so the next update redraws the page. The view index is written into the saved page string
 * and read back from it, so the page reopens on the same pet.
 */
using UnityEngine;
using System;
using FendaTix;
using IxvaZo;

public class PetInfoPage : BasePage 
{
	public override string PageSave()
	{
		// Appends the view index and a comma after the base state; PageLoad reads the fields back
		// in this same order.
		string str = base.PageSave();
		str += UIActorCtrl.Ins.ViewIndex.ToString();
		str += ",";
		return str;
	}

	public override int PageLoad(string str, int start = 0)
	{
		start = base.PageLoad(str, start);
		// Reads from start up to the next comma and returns the index just past it. For example, a
		// remainder of "3,..." sets ViewIndex to 3 and leaves the position after the comma for any
		// following reader.
		int iEnd = str.IndexOf(',', start);
		UIActorCtrl.Ins.ViewIndex = int.Parse(str.Substring(start, iEnd - start));
		return iEnd + 1;
	}
	
	public override void Awake()
	{
		base.Awake ();
		Ins = this;
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin ();
		// The pet is captured once on entry, and later refreshes use this reference even if the
		// view index changes.
		m_PetAttached = Player.Ins.Asset.Pets[ UIActorCtrl.Ins.ViewIndex ];
		Refresh(null);
	}

	protected override void OnUpdate()
	{
		// Redraws at most once each time the dirty flag is set; the flag is cleared even when no
		// pet is attached.
		if( !m_Dirty )
			return;
		m_Dirty = false;
		
		if( m_PetAttached == null )
			return;
		
		Refresh( null );
	}
	
	public void OnMormalLevelUp()
	{
		// Execute op
		PetData.UpgradeOp netOp = new PetData.UpgradeOp( m_PetAttached, PetLevelType.Normal );
		// The operation starts before WaitOperation registers SyncUpgradeDone for its result.
		netOp.Execute();
		
		// Wait for resp
		WaitOperation( netOp, SyncUpgradeDone, true );
	}
	
	public void OnStarLevelUp()
	{
		// Execute op
		PetData.UpgradeOp netOp = new PetData.UpgradeOp( m_PetAttached, PetLevelType.Star );
		netOp.Execute();
		
		// Wait for resp
		WaitOperation( netOp, SyncStarUpDone, true );
	}
	
	void SyncUpgradeDone( IOperation op )
	{
		// Success plays the level-up effect and marks the page dirty. An error goes to
		// HandleCommonException with this method as the callback, and a result that is neither
		// does nothing.
		if( op.Result.IsAllRight )
		{
			UIUtilities.SpawnUIEffect(m_Effects.m_PetLevelUp);

			m_Dirty = true;
		}
		else if( op.Result.HasError )
		{
			HandleCommonException( op, SyncUpgradeDone );
			return;
		}
	}
	
	void SyncStarUpDone( IOperation op )
	{
		if( op.Result.IsAllRight )
		{
			// Success opens the star-up result page, which reads the same view index to show
			// before and after values.
			PageManager.PushTo( PetStarUpPage.Ins, new PageEvent() );
			
			m_Dirty = true;
		}
		else if( op.Result.HasError )
		{
			HandleCommonException( op, SyncStarUpDone );
			return;
		}
	}
	
	// 初始化刷新静态内容
	public override void Refresh(PageEvent p) 
	{
		base.Refresh (p);
		
		// Damage Value and Bar
		m_DamageLabel.text = m_PetAttached.BaseDamage.ToString();
		// Each pair of stat bars is scaled to the value at the last level and last star. One
		// slider shows the ceiling at the current star and the other shows the current base value.
		// For max 200, a current-star ceiling of 150 and a base of 50, the sliders read 0.75 and
		// 0.25.
		float max = m_PetAttached.GetDamage( m_PetAttached.NumLevelMax - 1, m_PetAttached.NumStarLevelMax - 1 );
		float attr = m_PetAttached.BaseDamage;
		float now = m_PetAttached.GetDamage( m_PetAttached.NumLevelMax - 1, m_PetAttached.StarLevel );
		m_DamageSliderCurStarMax.value = now/max;
		m_DamageSliderCurValue.value = attr/max;
		
		// Life Value and Bar
		m_LifeLabel.text = m_PetAttached.BaseLife.ToString();
		max = m_PetAttached.GetLife( m_PetAttached.NumLevelMax - 1, m_PetAttached.NumStarLevelMax - 1 );
		attr = m_PetAttached.BaseLife;
		now = m_PetAttached.GetLife( m_PetAttached.NumLevelMax - 1, m_PetAttached.StarLevel );
		m_LifeSliderCurStarMax.value = now/max;
		m_LifeSliderCurValue.value = attr/max;
		
		// Score Value and Bar
		m_ScoreLabel.text = ( m_PetAttached.ScoreGain * 100 ).ToString() + "%";
		max = m_PetAttached.GetScoreGain( m_PetAttached.NumLevelMax - 1, m_PetAttached.NumStarLevelMax - 1 );
		attr = m_PetAttached.ScoreGain;
		now = m_PetAttached.GetScoreGain( m_PetAttached.NumLevelMax - 1, m_PetAttached.StarLevel );
		m_ScoreSliderCurStarMax.value = now/max;
		m_ScoreSliderCurValue.value = attr/max;
		
		// Stars
		for( int i = 0; i < m_StarsBright.Length; i++ )
		{
			// Bright and dark stars are toggled opposite each other; the first StarLevelNumber
			// stars are bright.
			if( i < m_PetAttached.StarLevelNumber )
			{
				m_StarsBright[i].SetActive( true );
				m_StarsDark[i].SetActive( false );
			}
			else
			{
				m_StarsBright[i].SetActive( false );
				m_StarsDark[i].SetActive( true );
			}
		}
		
		// Descriptions of stars
		for( int i = 0; i < m_StarLevelDesc.Length; i++ )
		{
			m_StarLevelDesc[i].text = m_PetAttached.GetStarDesc(i);
			// Descriptions for star indices above StarLevel get their tinter enabled, while those
			// at or below it do not.
			m_DescTinter[i].IsEnabled = i > m_PetAttached.StarLevel;
		}
		
		// Soul Stone Count
		ICountable Soul = Player.Ins.Asset.GetObject<ICountable>( m_PetAttached.SoulStoneId );
		// At the top star the count text is replaced and the bar filled. Otherwise the bar is the
		// owned-to-cost ratio capped at 1, so 30 stones against a cost of 20 gives 1.
		if( m_PetAttached.IsMaxStarLevel )
		{
			m_SoulStoneCount.text = m_MaxStarLevelText;
			m_SoulStoneSlider.value = 1.0f;
		}
		else
		{
			m_SoulStoneCount.text = Soul.Number + "/" + m_PetAttached.StarUpCostCnt;
			m_SoulStoneSlider.value = Mathf.Min( 1, (float)Soul.Number / (float)m_PetAttached.StarUpCostCnt );
		}
		
		// Ability
		string strShow = string.Format( m_AbilityText, m_PetAttached.Ability );
		m_Ability.text = strShow;
		
		// Cur Level
		strShow = string.Format( m_CurLevelText, m_PetAttached.LevelNumber, m_PetAttached.NumLevelMax );
		UIDisplayData.Ins.SetLabelColor( m_CurLevelLabel, m_PetAttached.ColorGrade );
		UIDisplayData.Ins.SetLabelColor( m_CurNameLabel, m_PetAttached.ColorGrade );
		m_CurLevelLabel.text = strShow;
		
		// Cur Name
		strShow = m_PetAttached.Name.ToString();
		m_CurNameLabel.text = strShow;
		
		// Level up if available
		if( m_PetAttached.IsMaxLevel )
		{
			m_LevelUpCostLabel.text = m_MaxLevelTip;
		}
		else
		{
			// Cost ids 10001 and 10002 use the normal button text and the small sprite; any other
			// id uses the other text and the regular sprite.
			if( m_PetAttached.LevelUpCostId == 10001
			   || m_PetAttached.LevelUpCostId == 10002 )
			{
				m_LevelUpButtonLabel.text = m_NormalLevelUpText;
				m_LevelUpCostSprite.spriteName = ModelHub.Ins.GetUISpriteNameSmall( m_PetAttached.LevelUpCostId );
			}
			else
			{
				m_LevelUpButtonLabel.text = m_DanLevelUpText;
				m_LevelUpCostSprite.spriteName = ModelHub.Ins.GetUISpriteName( m_PetAttached.LevelUpCostId );
			}
			
			// The cost turns red when the player does not hold LevelUpCostCnt of the material and
			// yellow when they do.
			if( ! Player.Ins.Asset.Exist( m_PetAttached.LevelUpCostId, m_PetAttached.LevelUpCostCnt ) )
			{
				m_LevelUpCostLabel.color = Color.red;
			}
			else
			{
				m_LevelUpCostLabel.color = Color.yellow;
			}
			
			MediumData material = Player.Ins.Asset.GetObject<MediumData>( m_PetAttached.LevelUpCostId );
			// A non-currency material shows the owned-over-needed count together with the pick
			// controls, while currency shows only the cost.
			if( material.DataType != QsType.Currency )
			{
				m_LevelUpSpecialMatBg.SetActive( true );
				m_LevelUpSpecialMatPick.SetActive( true );
				m_LevelUpCostLabel.text = material.Number + "/" + m_PetAttached.LevelUpCostCnt;
			}
			else
			{
				m_LevelUpSpecialMatBg.SetActive( false );
				m_LevelUpSpecialMatPick.SetActive( false );
				m_LevelUpCostLabel.text = m_PetAttached.LevelUpCostCnt.ToString();
			}
		}
		
		m_CharaFullLevel.SetActive( m_PetAttached.IsMaxLevel );
		m_CharaNotFullLevel.SetActive( !m_PetAttached.IsMaxLevel );
		
		// Bit 4 of the pending mask flags the star button and bit 2 flags the level button.
		int iOpMask = m_PetAttached.GetPendingOpMask();
		m_StarLevelUp.HasNewEvent = (( iOpMask & 4 ) != 0);
		m_NormalLevelUp.HasNewEvent = (( iOpMask & 2) != 0);
	 }
	
	public void OnStarUpMaterialPick()
	{
		// Reads the pet from the current view index rather than from the pet captured on entry.
		PetData pet = Player.Ins.Asset.Pets[ UIActorCtrl.Ins.ViewIndex ];
		IPickableModel model = ModelHub.Ins.GetModel<IPickableModel>( pet.StarUpCostId );
		// Opens the pick popup only when the material lists at least one drop battle and the popup
		// exists; otherwise the click does nothing.
		if( model != null && model.DropBattleIds != null && model.DropBattleIds.Length > 0 )
		{
			if( PropPickPage.Ins != null )
			{
				PageManager.PopUp( PropPickPage.Ins, new PageEvent( pet.StarUpCostId ) );
				return;
			}
		}
	}
	
	public void OnLevelUpMaterialPick()
	{
		PetData pet = Player.Ins.Asset.Pets[ UIActorCtrl.Ins.ViewIndex ];
		IPickableModel model = ModelHub.Ins.GetModel<IPickableModel>( pet.LevelUpCostId );
		if( model != null && model.DropBattleIds != null && model.DropBattleIds.Length > 0 )
		{
			if( PropPickPage.Ins != null )
			{
				PageManager.PopUp( PropPickPage.Ins, new PageEvent( pet.LevelUpCostId ) );
				return;
			}
		}
	}
	
	// ===============================================
	// Visible ones
	// ===============================================
	public UILabel				m_DamageLabel;
	public UISlider				m_DamageSliderCurStarMax;
	public UISlider				m_DamageSliderCurValue;
	public UILabel				m_ScoreLabel;
	public UISlider				m_ScoreSliderCurStarMax;
	public UISlider				m_ScoreSliderCurValue;
	public UILabel				m_LifeLabel;
	public UISlider				m_LifeSliderCurStarMax;
	public UISlider				m_LifeSliderCurValue;
	
	public GameObject[] 		m_StarsBright;
	public GameObject[] 		m_StarsDark;
	public UIItemTinter[]		m_DescTinter;
	public UILabel[]			m_StarLevelDesc;
	
	public UILabel				m_SoulStoneCount;
	public UISlider				m_SoulStoneSlider;
	
	public FuncButton			m_StarLevelUp;
	public FuncButton			m_NormalLevelUp;
	
	public UILabel 				m_Ability;
	public string				m_MaxStarLevelText;
	public string				m_AbilityText;
	
	public UILabel				m_CurLevelLabel;
	public UILabel				m_CurNameLabel;
	public UILabel				m_LevelUpCostLabel;
	public UISprite				m_LevelUpCostSprite;
	public UILabel				m_LevelUpButtonLabel;
	public string				m_CurLevelText;
	
	public GameObject			m_CharaFullLevel;
	public GameObject			m_CharaNotFullLevel;
	public GameObject			m_LevelUpSpecialMatBg;
	public GameObject			m_LevelUpSpecialMatPick;
	public string				m_MaxLevelTip;
	public string				m_NormalLevelUpText;
	public string				m_DanLevelUpText;

	// ===================
	// Struct
	// ===================
	[System.Serializable]
	public struct Effects
	{
		public Poolable m_PetLevelUp;
	}
	
	// ===================
	// Effects
	// ===================
	public Effects m_Effects;
	
	// ===================
	// Attached Data
	// ===================
	private PetData 					m_PetAttached;
	
	public static PetInfoPage 			Ins;
}
