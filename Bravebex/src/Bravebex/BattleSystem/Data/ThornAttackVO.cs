/*
 * Thorn attack settings: a local attack area, a damage interval, a target cap and two effects.
 * BindEffectPosition copies a node's position and rotation to the thorn effect and only its
 * position to the hit effect; a null node or a missing effect is skipped.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class ThornAttackVO : SkillAttackVO 
	{
		public Bounds m_AttackArea						= new Bounds(Vector3.zero, Vector3.one);
		public float m_DamageInterval					= 0.5f;
		public int m_MaxTargetCount						= 5;
		// 用于CRASH	的相应特效
		public GameObject m_ThornEffect;     
		public GameObject m_ThornHitEffect;

		public void BindEffectPosition(GameObject bindNode)
		{
			if (bindNode != null)
			{
				if (m_ThornEffect != null)
				{
					m_ThornEffect.transform.position = bindNode.transform.position;
					m_ThornEffect.transform.rotation = bindNode.transform.rotation;
				}

				if (m_ThornHitEffect != null)
				{
					m_ThornHitEffect.transform.position = bindNode.transform.position;
				}
			}
		}
	}
}
