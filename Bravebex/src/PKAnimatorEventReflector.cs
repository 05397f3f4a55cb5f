/*
 * Forwards Unity animation events, which are delivered by method name to this object's scripts, to
 * a SkillCasterMO on a parent. The caster is looked up only when this object has none of its own.
 * Every handler does nothing when no caster was found.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;

public class PKAnimatorEventReflector : MonoBehaviour 
{
	private SkillCasterMO m_SkillCasterMO;
	void Awake()
	{
		// When this object carries its own SkillCasterMO, the field stays null and every handler
		// below is a no-op.
		if (GetComponent<SkillCasterMO>() == null)
		{
			m_SkillCasterMO = GetComponentInParent<SkillCasterMO>();
		}
	}

	private void OnAttack(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnAttack(e);
		}
	}

	private void OnComboCheck(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnComboCheck(e);
		}
	}

	private void OnSlowMotion(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnSlowMotion(e);
		}
	}

	private void OnSpeech(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnSpeech(e);
		}
	}

	private void OnSound(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnSound(e);
		}
	}

	private void OnEffect(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnEffect(e);
		}
	}

	private void OnDoRepel(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnDoRepel(e);
		}
	}

	private void OnDamage(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnDamage(e);
		}
	}

	private void OnPlayEffect(AnimationEvent e)
	{
		if (m_SkillCasterMO != null)
		{
			m_SkillCasterMO.OnPlayEffect(e);
		}
	}

}
