/*
 * Basic attack settings: a local attack box, a bound effect with a delay, and a multi-hit flag.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class NormalAttackVO : SkillAttackVO
	{
		public Bounds m_AttackArea						= new Bounds(Vector3.zero, Vector3.one);
		public GameObject m_BindEffect;
		public float m_EffectDelayTime					= 0.1f;
		public bool m_MultiHit 							= false;
	}
}
