/*
 * Wave attack settings: minimum and maximum initial speeds, an attract force, distance and
 * push-stop thresholds, a break window and a maximum duration.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class WaveAttackVO : SweepAttackVO 
	{
		public Vector2 m_InitialSpeedMin				= new Vector2(10, -1);
		public Vector2 m_InitialSpeedMax				= new Vector2(12, 5);
		public float m_AttrackForce						= 1;
		public float m_ThresholdDistance				= 0.5f;
		public float m_StopPushPosition					= 8.5f;
		public float m_BreakWindowTime					= 1f;
		public float m_MaxDuration						= 3;
	}
}
