/*
 * Settings for the crash attack, extending the thorn attack's area and damage data with a
 * duration, positions along x, a repel speed and a pair of cast radii.
 */
using UnityEngine;
namespace Bravebex.BattleSystem.Data
{
	public class CrashAttackVO : ThornAttackVO 
	{
		//玩家完成Crash后的持续时间
		public float m_DurationTime						= 10000;
		//撞击时的敌人与玩家的相对速度
		public float m_RelativeMoveSpeed				= 2.0f;
		//在此位置上，Crash行为结束，播放动画，并且进行最后的伤害
		public float m_EndPosition_X					= 4.5f;
		//在此位置上，如果没有检测到敌人，则触发BREAK
		public float m_BreakAnimationPos 				= 14;
		
		public float m_ChangeAnimationPos				= 20;
		//CRASH释放时，击飞敌人的速度
		public Vector2 m_RepelSpeed = new Vector2(10.0f, 0.0f);
		
		public float m_MiniCastRadius = 5;
		public float m_MaxCastRadius = 5.5f;
		
		public GameObject m_PokeEffect;
		
		/// <summary>
		/// Editor gizmo: draws the minimum cast radius in magenta and the maximum in blue around
		/// the object, then the base drawing.
		/// </summary>
		protected override void OnEditorDraw()
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position, m_MiniCastRadius);
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, m_MaxCastRadius);
			base.OnEditorDraw();
		}
	}
}
