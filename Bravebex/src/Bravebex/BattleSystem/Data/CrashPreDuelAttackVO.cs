/*
 * Extends the crash settings with a bound effect, a hurt radius and an attack move; its gizmo adds
 * a yellow hurt-radius sphere before the crash radii.
 */
using UnityEngine;
namespace Bravebex.BattleSystem.Data
{
	public class CrashPreDuelAttackVO : CrashAttackVO 
	{
		public GameObject m_BindEffect;
		public float m_HurtRadius						= 0.2f;
		public float m_AttackMove						= 0.8f;
		
		protected override void OnEditorDraw()
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(transform.position, m_HurtRadius);
			base.OnEditorDraw();
		}
	}
}
