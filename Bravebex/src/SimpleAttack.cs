/*
 * A one-shot area attack. On the first update after start it overlaps m_AttackArea, placed by this
 * object's transform, against the caster's target layer. It hits the first living caster found, or
 * every living one when m_MultiHit is set. InRange tests the same area placed at the caster's
 * transform instead.
 */
using UnityEngine;

public class SimpleAttack : BaseAttack
{
    public Bounds m_AttackArea = new Bounds(Vector3.zero, Vector3.one);
    public bool m_MultiHit = false;

    bool m_HitTested = false;

    protected override void OnStart()
    {
        m_HitTested = false;
        base.OnStart();
    }

    protected override void OnUpdate()
    {
        if(!m_HitTested)
        {
            Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
            int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max
                                        , Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
            for (int i = 0; i < count; ++i)
            {
                FastBody other = Utilities.CachedFastbodies[i];
                SkillCaster el = other.GetComponent<SkillCaster>();
                if (el != null && el.IsAlived())
                {
                    el.OnGetAttack(this);
                    if(!m_MultiHit)
                    {
                        break;
                    }
                }
            }
            // Set even when nothing was hit, so an empty area is never tested again until OnStart
            // clears the flag.
            m_HitTested = true;
        }

        base.OnUpdate();
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        base.OnEditorDraw();
    }

    public override bool InRange(SkillCaster caster)
    {
        Bounds bounds = Utilities.TransformBounds(caster.transform, m_AttackArea);
        return Utilities.InSkillCasterRange(caster, bounds);
    }
}
