/*
 * Sweep attack that grades the first step of a combo as Perfect, Great or Good by how far the
 * nearest breakable living target stands ahead of the caster. The grade adds extra critical chance
 * and damage ratio and sets how many combo steps the chain may run. That step count is static, so
 * all BreakAttack instances share it and later steps of the chain keep it.
 */
using UnityEngine;

public class BreakAttack : SweepAttack {
	
	public float m_PerfectThreshold = 2.0f;
	public float m_GreatThreshold = 2.5f;

	public float m_ExtraPerfectCriticalProb = 1.0f;
	public float m_ExtraGreatCriticalProb = 0.5f;
	public float m_ExtraGoodCriticalProb = 0.0f;

	public float m_ExtraPerfectDamageRatio = 0.2f;
	public float m_ExtraGreatDamageRatio = 0.1f;
	public float m_ExtraGoodDamageRatio = 0.0f;

	public int m_GoodComboCount = 1;
	public int m_GreatComboCount = 3;
	public int m_PerfectComboCount = 5;

	public AudioItem m_GoodSound;
	public AudioItem m_GreatSound;
	public AudioItem m_PerfectSound;

	private float m_ExtraCriticalProb;
	private float m_ExtraDamageRatio;
	private static int m_GradeComboCount;

	protected override void OnStart()
	{
		base.OnStart();
		// The bonuses are cleared on every start and set only on step 0, so later combo steps get
		// no extra chance or damage.
		m_ExtraCriticalProb = 0;
		m_ExtraDamageRatio = 0;
		if(m_CurrentCombo == 0)
		{
			float firstDelta = GetFirstDelta();
			// A break window on the player counts as Perfect at any distance. With no target in
			// range, firstDelta stays float.MaxValue and the grade is Good. With thresholds 2 and
			// 2.5, a delta of 1.8 is Perfect, 2.2 is Great and 3 is Good.
			if(firstDelta < m_PerfectThreshold || CharacterController2D.Instance.IsAttackBreakWindow())
			{
				CharacterController2D.Instance.m_GradeTips.Grade(GradeType.Perfect);
                m_ExtraCriticalProb = m_ExtraPerfectCriticalProb;
                m_ExtraDamageRatio = m_ExtraPerfectDamageRatio;
				m_GradeComboCount = m_PerfectComboCount;
			}
			else if(firstDelta < m_GreatThreshold)
			{
				CharacterController2D.Instance.m_GradeTips.Grade(GradeType.Great);
                m_ExtraCriticalProb = m_ExtraGreatCriticalProb;
                m_ExtraDamageRatio = m_ExtraGreatDamageRatio;
				m_GradeComboCount = m_GreatComboCount;
			}
			else
			{
				CharacterController2D.Instance.m_GradeTips.Grade(GradeType.Good);
                m_ExtraCriticalProb = m_ExtraGoodCriticalProb;
                m_ExtraDamageRatio = m_ExtraGoodDamageRatio;
				m_GradeComboCount = m_GoodComboCount;
			}
		}
	}

	public override float GetCriticalProbability()
	{
		return base.GetCriticalProbability() + m_ExtraCriticalProb;
	}

	public override float GetRatioDamage()
	{
		return base.GetRatioDamage() + m_ExtraDamageRatio;
	}

	public override bool IsLastCombo()
	{
		// The chain ends once m_CurrentCombo reaches the graded count minus one; with a Good count
		// of 1, step 0 is already the last.
		return base.IsLastCombo() || !( m_CurrentCombo < m_GradeComboCount - 1);
	}

	public int GetGradeComboCount(){
		return m_GradeComboCount;
	}

	private float GetFirstDelta()
	{
		float firstDelta = float.MaxValue;
		Bounds boundTransformed = Utilities.TransformBounds(m_Caster.transform, m_AttackArea);
		int resultCount = FastPhysics.Instance.OverlapAreaNonAlloc(boundTransformed.min, boundTransformed.max, Utilities.CachedFastbodies, CharacterController2D.Instance.m_TargetLayer);
		for (int i = 0; i < resultCount; ++i)
		{
			FastBody other = Utilities.CachedFastbodies[i];
			SkillCaster skillCaster = other.GetComponent<SkillCaster>();
			if(skillCaster == null)
			{
				continue;
			}
			if(!skillCaster.IsAlived())
			{
				continue;
			}
			if(!skillCaster.CanBeBreakAttack())
			{
				continue;
			}
            // The delta is signed, so a target behind the caster gives a negative value and wins
            // the minimum.
            float delta = skillCaster.transform.position.x - skillCaster.m_BreakAttackOffset - m_Caster.transform.position.x;
			if(delta < firstDelta)
			{
				firstDelta = delta;
			}
		}
		return firstDelta;
	}
}
