/*
 * Parry settings: the break-attack grading plus left and right drawback speeds.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class ParryAttackVO : BreakAttackVO 
	{
		public Vector2 m_DrawbackSpeedLeft				= Vector2.zero;
		public Vector2 m_DrawbackSpeedRight				= new Vector2(13, 0);
	}
}
