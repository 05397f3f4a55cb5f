/*
 * Rolls a special attack leftward until it reaches m_StopPosition, then pins it there, with the
 * caster's fastbody following at each step. After m_RollingDuration seconds it ends the special
 * attack and stuns the caster. Meanwhile it hits at most one living target per hurt period, found
 * by a circle overlap on the caster's target layer.
 */
using UnityEngine;

public class RollingFlyAttack : SpecialAttack
{
    public float m_HurtRadius = 0.2f;
    public float m_AttackMove = 0.8f;
    public float m_StopPosition = 3.6f;
    public float m_RollingDuration = 5.0f;
    public float m_StunAfterRollingDuration = 3.0f;
    public float m_hurtPeriod = 1.0f;

    float m_CountLastHurtTime;
    float m_StartTime;
    protected override void OnStart()
    {
        base.OnStart();
        m_StartTime = Time.time;
        // Starting above the default 1.0 period lets the first overlap check run on the first
        // update instead of after a full period.
        m_CountLastHurtTime = 10.0f;
        var simpleAI = m_Caster as SimpleAI;
        if (simpleAI != null)
        {
            simpleAI.setAttacking();
        }
    }

	protected override void OnUpdate ()
    {
        CalPos();
        CalHurt();
    }

    void CalPos()
    {
        if (m_Caster.IsAlived())
        {
            // The attack moves while it is more than 0.2 past the stop x; within that margin x
            // snaps to m_StopPosition, keeping the fastbody's y. With a stop of 3.6, movement
            // halts once x is at or below 3.8.
            if((transform.position.x - m_StopPosition) > 0.2)
            {
                float move = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), m_AttackMove);
                transform.position += new Vector3(-move, 0);
                m_Caster.fastbody.position = transform.position;
            }
            else
            {
                transform.position = new Vector3
                    (m_StopPosition, m_Caster.fastbody.position.y, transform.position.z);
                m_Caster.fastbody.position = transform.position;
            }

            if (Time.time - m_StartTime >= m_RollingDuration)
            {
                ((SpecialAI)m_Caster).OnSpecialAttackComplete();
                ((SimpleAI)m_Caster).Stun(m_StunAfterRollingDuration);
            }
        }
    }

    void CalHurt()
    {
        // Below the period the timer only accumulates deltaTime. It resets to zero only when a
        // target is hit, so a miss is retried on every update.
        if(m_CountLastHurtTime < m_hurtPeriod)
        {
            m_CountLastHurtTime += Time.deltaTime;
            return;
        }

        int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, m_HurtRadius, Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
        for (int i = 0; i < count; ++i)
        {
            FastBody other = Utilities.CachedFastbodies[i];
            SkillCaster el = other.GetComponent<SkillCaster>();
            if (el != null && el.IsAlived())
            {
                m_CountLastHurtTime = 0;
                el.OnGetAttack(this);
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
