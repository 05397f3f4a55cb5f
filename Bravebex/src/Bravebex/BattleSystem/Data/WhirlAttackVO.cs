/*
 * Whirl attack settings: durations, launch and move speeds with their curves, a global speed
 * factor, a height range, a radius and push cone, a minimum x position and the range of final fall
 * speeds.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class WhirlAttackVO : SweepAttackVO 
	{
		public float m_DurationTime						= 2.5f;
		public float m_EffectDurationTime				= 2f;
		public float m_LaunchTime						= 1.2f;
		public float m_LaunchSpeedScale					= 3;
		public float m_MoveSpeedScale					= 3;
		public float m_GlobalSpeedFactor				= 1;
		public float m_WhirlHeightMin					= 4;
		public float m_WhirlHeightMax					= 5;
		public float m_WhirlSpeed						= 1;
		
		// 范围
		public float m_WhirlRadius						= 2.0f;
		
		// 范围内推动角度
		public float m_WhirlCone						= 0.3f;
		
		public float m_MinPosX							= 5;
		
		// 最后速度范围
		public Vector2 m_FallSpeedMin					= new Vector2(-1, 2);
		public Vector2 m_FallSpeedMax					= new Vector2(1, 5);
		
		
		public AnimationCurve m_LaunchSpeedCurve;
		public AnimationCurve m_MoveSpeedCurve;
	}
}
