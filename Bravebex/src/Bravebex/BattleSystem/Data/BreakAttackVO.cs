/*
 * Grades the timing of a break attack's first combo hit and turns the grade into temporary bonuses
 * on critical chance and damage ratio. On combo 0, IncreaseCriticalDamageRatio uses GetFirstDelta
 * to measure how far the nearest breakable target's break point lies from the caster along x, then
 * picks Perfect, Great or Good. It stores the bonuses in fields that the GetCriticalProbability
 * and GetRatioDamage overrides add to the base values, and it records a combo count. Later combo
 * steps reuse that count and get no bonus.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class BreakAttackVO : SweepAttackVO
	{
		public float m_PerfectThreshold					= 2;
		public float m_GreatThreshold					= 2.5f;
		public float m_ExtraPerfectCriticalProb 		= 1.0f;
		public float m_ExtraGreatCriticalProb 			= 0.5f;
		public float m_ExtraGoodCriticalProb 			= 0.0f;
		public float m_ExtraPerfectDamageRatio			= 0.2f;
		public float m_ExtraGreatDamageRatio 			= 0.1f;
		public float m_ExtraGoodDamageRatio 			= 0.0f;
		public int m_GoodComboCount						= 1;
		public int m_GreatComboCount 					= 3;
		public int m_PerfectComboCount					= 5;
		public AudioItem m_GoodSound;
		public AudioItem m_GreatSound;
		public AudioItem m_PerfectSound;
		
		/// <summary>
		/// Static, so the count set by the last graded first hit is shared by every BreakAttackVO
		/// and is what later combo steps of any instance read back.
		/// </summary>
		protected static int gradeComboCount			= 0;
		protected float extraCriticalProb				= 0;
		protected float extraDamageRatio				= 0;
		
		virtual public GradeType IncreaseCriticalDamageRatio(int currentCombo, ref int outComboCount) 
		{
			// Cleared on every call, so only a combo-0 call leaves a bonus; later steps fall back
			// to the plain base values in the getter overrides.
			extraCriticalProb = 0;
			extraDamageRatio = 0;
			if (currentCombo == 0)
			{
				float delta = GetFirstDelta();
				// A smaller delta means the break point is closer. With the defaults, a delta of
				// 1.8 is under 2 and gives Perfect, 2.3 gives Great and 3 gives Good. When no
				// breakable target is found the delta stays float.MaxValue, so only the caster's
				// break window can give Perfect.
				if (delta < m_PerfectThreshold || m_Caster.IsAttackBreakWindow())
	            {
					extraCriticalProb = m_ExtraPerfectCriticalProb;
					extraDamageRatio = m_ExtraPerfectDamageRatio;
					gradeComboCount = m_PerfectComboCount;
					outComboCount = m_PerfectComboCount;
					return GradeType.Perfect;
				}
				else if (delta < m_GreatThreshold)
				{
					extraCriticalProb = m_ExtraGreatCriticalProb;
					extraDamageRatio = m_ExtraGreatDamageRatio;
					gradeComboCount = m_GreatComboCount;
					outComboCount = m_GreatComboCount;
					return GradeType.Great;
				}
				
				extraCriticalProb = m_ExtraGoodCriticalProb;
				extraDamageRatio = m_ExtraGoodDamageRatio;
				gradeComboCount = m_GoodComboCount;
				outComboCount = m_GoodComboCount;
				return GradeType.Good;
			}
			// Non-first combo step: reports the count stored by the last graded hit and returns
			// None.
			outComboCount = gradeComboCount;
			return GradeType.None;
		}
		
		public override float GetCriticalProbability()
		{
			return base.GetCriticalProbability() + extraCriticalProb;
		}
		
		public override float GetRatioDamage()
		{
			return base.GetRatioDamage() + extraDamageRatio;
		}
		
		protected float GetFirstDelta()
		{
			Bravebex.BattleSystem.Model.SkillCasterMO caster = m_Caster;
			// Starts at float.MaxValue so the first valid target always replaces it; if no target
			// qualifies, that value is returned.
			float firstDelta = float.MaxValue;
			// 获取进攻范围
			Bounds worldBound = Utilities.TransformBounds(m_Caster.transform, m_AttackArea);
			
			// Collects bodies on the caster's target layer inside the attack area converted to
			// world space; only the first targetCount entries of the cached array are valid for
			// this query.
			int targetCount = FastPhysics.Instance.OverlapAreaNonAlloc(worldBound.min, worldBound.max, Utilities.CachedFastbodies, caster.m_TargetLayer);
			// 遍历所有的
			for (int i = 0; i < targetCount; i++)
			{
				FastBody body = Utilities.CachedFastbodies[i];
				Bravebex.BattleSystem.Model.SkillCasterMO breakCaster = body.GetComponent<Bravebex.BattleSystem.Model.SkillCasterMO>();
				if (breakCaster == null || !breakCaster.IsAlived() ||!breakCaster.CanBeBreakAttack())
				{
					continue;
				}
				// Signed x distance from the caster to the target's break point, which is the
				// target's x minus its configured offset; a target whose break point is behind the
				// caster gives a negative delta and still counts as nearest.
				float delta = breakCaster.transform.position.x - breakCaster.skillValueObject.m_BreakAttackOffset - m_Caster.transform.position.x;
				
				if (delta < firstDelta)
				{
					firstDelta = delta;
				}
			}
			return firstDelta;
		}
	}
}
