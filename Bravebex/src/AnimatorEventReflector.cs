/*
 * Relays animation events raised on this object to a SkillCaster on a parent, so an Animator on a
 * child object can drive the caster's attack, combo, slow-motion, speech, sound and effect
 * handlers.
 */
using UnityEngine;

public class AnimatorEventReflector : MonoBehaviour {

	private SkillCaster m_SkillCaster;

	void Awake()
	{
		// The parent lookup runs only when this object has no SkillCaster of its own; otherwise
		// m_SkillCaster stays null and every handler below does nothing.
		if(GetComponent<SkillCaster>() ==null)
		{
			m_SkillCaster = GetComponentInParent<SkillCaster>();
		}
	}

	void OnAttack (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnAttack(e);
		}
	}

	void OnComboCheck (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnComboCheck(e);
		}
	}

	void OnSlowMotion (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnSlowMotion(e);
		}
	}

	void OnSpeech (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnSpeech(e);
		}
	}

	void OnSound (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnSound(e);
		}
	}

	void OnEffect (AnimationEvent e)
	{
		if(m_SkillCaster != null)
		{
			m_SkillCaster.OnEffect(e);
		}
	}
}
