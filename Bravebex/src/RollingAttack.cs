/*
 * Moves a rolling special attack toward smaller x on each update while its caster is alive and
 * grounded, and keeps the caster's fastbody at the attack's position. It ends the special attack
 * once x drops below m_StopPosition or when the circle overlap on the caster's target layer first
 * finds a living target.
 */
using UnityEngine;

public class RollingAttack : SpecialAttack
{
    public float m_HurtRadius = 0.2f;
    public float m_AttackMove = 0.8f;
    public float m_StopPosition = 3.5f;

	protected override void OnUpdate ()
    {
        CalPos();
        CalHurt();
    }

    void CalPos()
    {
        if(m_Caster.IsAlived() && m_Caster.IsGrounded())
        {
            // The step size comes from the ground layer speed and m_AttackMove. It is subtracted
            // from x, so the roll always heads left.
            float move = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), m_AttackMove);
            transform.position += new Vector3(-move, 0);
            m_Caster.fastbody.position = transform.position;
            
            if(transform.position.x < m_StopPosition)
            {
                ((SpecialAI)m_Caster).OnSpecialAttackComplete();
            }
        }
    }

    void CalHurt()
    {
        int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, m_HurtRadius, Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
        for (int i = 0; i < count; ++i )
        {
            FastBody other = Utilities.CachedFastbodies[i];
            SkillCaster el = other.GetComponent<SkillCaster>();
            if(el != null && el.IsAlived())
            {
                // Only the first living caster in the overlap is hit, and that hit also ends the
                // special attack.
                el.OnGetAttack(this);
                ((SpecialAI)m_Caster).OnSpecialAttackComplete();
                break;
            }
        }
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, m_HurtRadius);
        base.OnEditorDraw();
    }
}
