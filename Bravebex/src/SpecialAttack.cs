/*
 * A base attack whose range test accepts a caster between m_CastRadiusMin and m_CastRadiusMax,
 * drawn as magenta and blue gizmo spheres; its other fields are not read here.
 */
using UnityEngine;

public class SpecialAttack : BaseAttack 
{
    public float m_CastRadiusMin = 4.0f;
    public float m_CastRadiusMax = 5.0f;
    public bool m_TriggerImmediately = false;
    public string m_AnimationEndTrigger = null;
    public float m_SlowMotionDuration = 0.0f;
    public float m_SlowMotionScale = 0.5f;

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, m_CastRadiusMin);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, m_CastRadiusMax);

        base.OnEditorDraw();
    }

    public override bool InRange(SkillCaster caster)
    {
        return Utilities.InSkillCasterRange(caster, m_CastRadiusMin, m_CastRadiusMax);
    }
}
