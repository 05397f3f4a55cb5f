/*
 * Attack with no behaviour of its own; it is in range within m_CastRadius, and the gizmo draws
 * that radius.
 */
using UnityEngine;

public class ProxyAttack : BaseAttack {
	public float m_CastRadius = 6; //基础攻击范围
	
	protected override void OnEditorDraw()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, m_CastRadius);
		base.OnEditorDraw();
	}
	
	public override bool InRange(SkillCaster caster){
		return Utilities.InSkillCasterRange(caster, m_CastRadius);
	}
}
