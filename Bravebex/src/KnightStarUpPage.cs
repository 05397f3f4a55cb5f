/*
 * Shows the before-and-after stats of a knight that has just gained a star level, by lowering the
 * shared KnightData star level by one, reading its equipped stats, and raising it again. It spawns
 * up to two effect copies under their anchors and turns the global UI effect off. The star level
 * is then lowered once more and restored by IncreaseStarLevel after m_StarUpDelayTime. OnShow
 * hides the menu page and OnHide destroys the effect copies and shows the menu again.
 */
using UnityEngine;

public class KnightStarUpPage : BasePage
{
	public static KnightStarUpPage Ins;

	public override void Awake()
	{
		base.Awake();

		Ins = this;
	}

	public GameObject[] m_StarLvSpritesBright;

	public string m_LevelFormat = "Lv{0}";

	public UILabel m_DamageBefore;
	public UILabel m_DamageAfter;

	public UILabel m_HealthBefore;
	public UILabel m_HealthAfter;

	public UILabel m_ScoreBefore;
	public UILabel m_ScoreAfter;

	public UILabel m_LevelLabel;

	public UILabel m_NameLabel;

	public float m_StarUpDelayTime = 0.5f;

	/// <summary>
	/// The knight is read from the index UIActorCtrl holds, so the star up must already be applied
	/// to the data before this page is entered.
	/// </summary>
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();

		IxvaZo.KnightData kd = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
		
		kd.StarLevel--;
		m_DamageBefore.text = ((int)kd.EquipedDamage).ToString();
		m_HealthBefore.text = ((int)kd.EquipedHealth).ToString();
		m_ScoreBefore.text = UIUtilities.ValueToString(kd.EquipedScoreGain, UIUtilities.NumericFormat.Percent);

		kd.StarLevel++;
		m_DamageAfter.text = ((int)kd.EquipedDamage).ToString();
		m_HealthAfter.text = ((int)kd.EquipedHealth).ToString();
		m_ScoreAfter.text = UIUtilities.ValueToString(kd.EquipedScoreGain, UIUtilities.NumericFormat.Percent);

		UIDisplayData.Ins.SetLabelColor(m_LevelLabel, kd.ColorGrade);
		UIDisplayData.Ins.SetLabelColor(m_NameLabel, kd.ColorGrade);

		m_LevelLabel.text = string.Format(m_LevelFormat, kd.LevelNumber.ToString());
		m_NameLabel.text = kd.Name;

		// Only the sprite for the current star lights, e.g. StarLevelNumber 3 lights index 2 and
		// hides the rest.
		for(int i=0; i<m_StarLvSpritesBright.Length; ++i)
		{
			bool brighter = (kd.StarLevelNumber - 1) == i ? true : false;
			m_StarLvSpritesBright[i].SetActive(brighter);
		}

		if (m_Effect1 != null)
		{
			// The copies take the template's local transform after being parented, so they sit at
			// the same offset under the anchors as the templates do; OnHide destroys them.
			m_EffectInst1 = Instantiate(m_Effect1.gameObject) as GameObject;
			m_EffectInst1.transform.parent = m_EffectAnchor1;
			
			m_EffectInst1.transform.localPosition = m_Effect1.transform.localPosition;
			m_EffectInst1.transform.localRotation = m_Effect1.transform.localRotation;
			m_EffectInst1.transform.localScale = m_Effect1.transform.localScale;
		}
		if (m_Effect2 != null)
		{
			m_EffectInst2 = Instantiate(m_Effect2.gameObject) as GameObject;
			m_EffectInst2.transform.parent = m_EffectAnchor2;
			
			m_EffectInst2.transform.localPosition = m_Effect2.transform.localPosition;
			m_EffectInst2.transform.localRotation = m_Effect2.transform.localRotation;
			m_EffectInst2.transform.localScale = m_Effect2.transform.localScale;
		}

		GlobalUIEffectCtrl.Inst.enabled = false;

		// For m_StarUpDelayTime seconds the knight reports the previous star level.
		// IncreaseStarLevel runs once through Invoke by name, so renaming that method breaks the
		// restore.
		kd.StarLevel--;
		Invoke("IncreaseStarLevel", m_StarUpDelayTime);
	}

	/// <summary>
	/// Puts the star level back up and turns the global UI effect on again, undoing both changes
	/// OnEnterBegin made.
	/// </summary>
	private void IncreaseStarLevel()
	{
		IxvaZo.KnightData kd = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
		
		kd.StarLevel++;

		GlobalUIEffectCtrl.Inst.enabled = true;
	}

	#region Effects

	public UnityEngine.Transform m_EffectAnchor1;
	public GameObject m_Effect1;
	private GameObject m_EffectInst1;
	
	public UnityEngine.Transform m_EffectAnchor2;
	public GameObject m_Effect2;
	private GameObject m_EffectInst2;

	#endregion

	#region Callbacks

	public override void OnShow()
	{
		this.PageManager.m_MenuPage.gameObject.SetActive(false);
		base.OnShow();
	}

	public override void OnHide()
	{
		if (m_EffectInst1 != null)
		{
			Destroy(m_EffectInst1);
			m_EffectInst1 = null;
		}
		if (m_EffectInst2 != null)
		{
			Destroy(m_EffectInst2);
			m_EffectInst2 = null;
		}
		this.PageManager.m_MenuPage.gameObject.SetActive(true);
		base.OnHide();
	}

	public void OnClickShare()
	{
		ShareToFacebook();
	}

	#endregion
}
