/*
 * Duel attack settings: the break-attack grading plus a duration, a bound effect and two rotation
 * arrays.
 */
using UnityEngine;
namespace Bravebex.BattleSystem.Data
{
	public class DuelAttackVO : BreakAttackVO 
	{
		//作用时间，决斗时间内玩家无敌
		public float m_DurationTime						= 5;
		
		public GameObject m_BindEffect;
		
		public Vector3[] randomRot0;
		public Vector3[] randomRot1;
	}
}
