/*
 * AI settings for the PK boss: a target position, a duel attack object, a break-attack switch, and
 * speed and slow-motion values for its death.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class PKBossAIVO : BaseAIVO
	{
		public Vector3 m_TargetPos					= new Vector3(14, 2.89f, 0);
		public GameObject m_DuelAttack;
		public bool m_CanTriggerBreakAttack = true;
		public float m_DeadGlobalSpeed = 0.7f;
		
		public float m_DieSlowMotionDuration = 1;
		public float m_DieSlowMotionScale = 0.1f;
	}
}
