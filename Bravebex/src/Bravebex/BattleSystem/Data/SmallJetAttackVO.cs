using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	/// <summary>
	/// Sweep data for the small jet, with a move speed curve, a break window and cast radii.
	/// </summary>
	public class SmallJetAttackVO : SweepAttackVO 
	{
		public float m_DurationTime						= 0.3f;
		public float m_BreakWindowTime					= 1f;
		public float m_GlobalSpeed						= 3.0f;
		public float m_MoveSpeedScale					= 10.0f;
		public AnimationCurve m_MoveSpeedCurve;
		
		public float m_MiniCastRadius = 5;
		public float m_MaxCastRadius = 6;

		public MagnetBuff m_MagnetBuff;
		
		override protected void OnEditorDraw()
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position, m_MiniCastRadius);
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, m_MaxCastRadius);
			base.OnEditorDraw();
		}
	}
}
