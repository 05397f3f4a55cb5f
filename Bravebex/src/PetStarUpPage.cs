/*
 * Shows the result of a pet's star upgrade: its stats before and after, the star count, the star
 * description, its level and name, and two effect copies. OnEnterBegin reads the pet at the shared
 * view index, fills the labels and spawns the effects. OnShow hides the main menu page, and OnHide
 * destroys the effect copies and shows the menu again.
 */
using UnityEngine;
using IxvaZo;

public class PetStarUpPage : BasePage
{
	public override void Awake()
	{
		base.Awake ();
		Ins = this;
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin ();
		
		PetData pet = Player.Ins.Asset.Pets[ UIActorCtrl.Ins.ViewIndex ];

		// Stepping StarLevel down and back up lets the same getters give the before and after
		// values. The two steps must stay paired, or the pet keeps a lowered star level.
		pet.StarLevel--;	// Before star-up
		m_DamageBefore.text = pet.BaseDamage.ToString();
		// Life is cast to int before display, which drops any fraction.
		m_LifeBefore.text = ((int)pet.BaseLife).ToString();
		m_ScoreBefore.text = UIUtilities.ValueToString( pet.ScoreGain, UIUtilities.NumericFormat.Percent );
		
		pet.StarLevel++;	// After star up
		m_DamageAfter.text = pet.BaseDamage.ToString();
		m_LifeAfter.text = ((int)pet.BaseLife).ToString();
		m_ScoreAfter.text = UIUtilities.ValueToString( pet.ScoreGain, UIUtilities.NumericFormat.Percent );
		
		// Both labels read the restored StarLevel, so the before label shows StarLevel and the
		// after label shows one more.
		m_StarBefore.text = "x" + pet.StarLevel.ToString();
		m_StarAfter.text = "x" + ( pet.StarLevel + 1 ).ToString();
		
		m_DescLabel.text = pet.StarDesc;
		
		UIDisplayData.Ins.SetLabelColor( m_LevelLabel, pet.ColorGrade );
		UIDisplayData.Ins.SetLabelColor( m_NameLabel, pet.ColorGrade  );
		m_LevelLabel.text = string.Format( m_LevelFormat, pet.LevelNumber.ToString() );
		m_NameLabel.text = pet.Name;
		
		// Show on original level number
		for( int i = 0; i < m_StarLvSpritesBright.Length; i++ )
		{
			// Only the sprite at index StarLevelNumber - 1 is shown: a value of 3 lights index 2,
			// and 0 lights none.
			bool bShow = ( pet.StarLevelNumber - 1 == i ) ? true : false;
			m_StarLvSpritesBright[i].SetActive( bShow );
		}
		
		if( m_Effect1 != null )
		{
			// Each effect is copied under its anchor and given the template's local position,
			// rotation and scale, so it sits relative to the anchor as the template sits relative
			// to its own parent.
			m_EffectInst1 = Instantiate( m_Effect1.gameObject ) as GameObject;
			m_EffectInst1.transform.parent = m_EffectAnchor1;
			m_EffectInst1.transform.localPosition = m_Effect1.transform.localPosition;
			m_EffectInst1.transform.localRotation = m_Effect1.transform.localRotation;
			m_EffectInst1.transform.localScale = m_Effect1.transform.localScale;
		}
		
		if( m_Effect2 != null )
		{
			m_EffectInst2 = Instantiate( m_Effect2.gameObject ) as GameObject;
			m_EffectInst2.transform.parent = m_EffectAnchor2;
			m_EffectInst2.transform.localPosition = m_Effect2.transform.localPosition;
			m_EffectInst2.transform.localRotation = m_Effect2.transform.localRotation;
			m_EffectInst2.transform.localScale = m_Effect2.transform.localScale;
		}
	}
	
	public override void OnShow()
	{
		PageManager.m_MenuPage.gameObject.SetActive( false );
		base.OnShow();
	}
	
	public override void OnHide()
	{
		// Copies are destroyed and their references cleared here, and the next entry creates new
		// ones.
		if( m_EffectInst1 != null )
		{
			Destroy( m_EffectInst1 );
			m_EffectInst1 = null;
		}
		
		if( m_EffectInst2 != null )
		{
			Destroy( m_EffectInst2 );
			m_EffectInst2 = null;
		}
		
		PageManager.m_MenuPage.gameObject.SetActive( true );
		base.OnHide();
	}

	public void OnClickShare()
	{
		ShareToFacebook();
	}

	public string m_LevelFormat = "Lv{0}";

	
	// ==================
	// Visible ones
	// ==================
	public GameObject[]		m_StarLvSpritesBright;
	public UILabel			m_DamageBefore;
	public UILabel			m_DamageAfter;
	public UILabel			m_LifeBefore;
	public UILabel			m_LifeAfter;
	public UILabel			m_ScoreBefore;
	public UILabel			m_ScoreAfter;
	public UILabel			m_StarBefore;
	public UILabel			m_StarAfter;
	
	// Those who stacked effects are organised through these anchors
	public UILabel			m_LevelLabel;
	public UILabel			m_NameLabel;
	public UILabel			m_DescLabel;
	public Transform		m_EffectAnchor1;
	public GameObject		m_Effect1;
	public Transform		m_EffectAnchor2;
	public GameObject		m_Effect2;
	// ==================
	// Instance to reference
	// ==================
	public static PetStarUpPage Ins;
	
	// ==================
	// Effect related
	// ==================
	GameObject				m_EffectInst1;
	GameObject				m_EffectInst2;
}
