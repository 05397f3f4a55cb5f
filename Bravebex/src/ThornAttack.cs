/*
 * A toggleable area attack. While enabled, each update overlaps m_AttackArea with the caster's
 * target layer, hits tracked living casters at most once per m_DamageInterval, and plays the hit
 * particles whenever a non-TrapAI caster is in the area. Up to m_MaxTargetCount targets are
 * tracked, and each is dropped once it has gone unseen for more than 0.1 seconds. Disable stops
 * both particle systems and schedules an automatic Enable after the given cooldown. While enabled,
 * LateUpdate moves both effects to the object found by tag in OnAwake.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThornAttack : BaseAttack
{
    public float m_DamageInterval = 0.5f;
    public int m_MaxTargetCount = 5;
    public Bounds m_AttackArea = new Bounds(Vector3.zero, Vector3.one);
    public GameObject m_ThornEffect = null;
    public GameObject m_ThornHitEffect = null;

    private GameObject m_Wuqi = null;
    private bool m_Enable;
    private bool m_AutoEnable = false;
    private float m_AutoEnableTime = 0;
    private float m_DisableTime = 0;

    List<Target> m_Targets = new List<Target>();
    class Target
    {
        public SkillCaster target = null;
        public float last_hit_time;
        public float last_mark_time;
    }

    PSController m_ThornPS = new PSController();
    PSController m_ThornHitPS = new PSController();

    void BindEffectPosition()
    {
        if (m_Wuqi != null)
        {
            if (m_ThornEffect != null)
            {
                m_ThornEffect.transform.position = m_Wuqi.transform.position;
                m_ThornEffect.transform.rotation = m_Wuqi.transform.rotation;
            }
            if (m_ThornHitEffect != null)
            {
                m_ThornHitEffect.transform.position = m_Wuqi.transform.position;
            }
        }
    }

    bool CalculateDamage()
    {
        Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
        int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max
                                    , Utilities.CachedFastbodies, m_Caster.m_TargetLayer);

        bool hitTester = false;
        for (int i = 0; i < count; ++i)
        {
            FastBody other = Utilities.CachedFastbodies[i];
            SkillCaster el = other.GetComponent<SkillCaster>();
            if (el == null || !el.IsAlived())
                continue;

            Target target = FindTarget(el);
            // When the list is full, a new caster is neither tracked nor damaged, but it still
            // counts toward hitTester below.
            if(target == null && m_Targets.Count < m_MaxTargetCount)
            {
                target = new Target();
                target.target = el;
                target.last_hit_time = -1000.0f;
                target.last_mark_time = -1000.0f;
                m_Targets.Add(target);
            }

            if(target != null)
            {
                // With the 0.5 interval, a target hit at time 2.0 is next hit on the first update
                // after 2.5.
                if(Time.time - target.last_hit_time > m_DamageInterval)
                {
                    el.OnGetAttack(this);
                    target.last_hit_time = Time.time;
                }

                // A target is marked on every update it is in the area, even without damage, so
                // RemoveTargets keeps it.
                target.last_mark_time = Time.time;
            }

            // TrapAI casters can be damaged but never turn on the hit particles by themselves.
            if( !( el is TrapAI ) )
            {
                hitTester = true;
            }
        }
        RemoveTargets();

        return hitTester;
    }

    Target FindTarget(SkillCaster target)
    {
        int sz = m_Targets.Count;
        for (int i = 0; i < sz; ++i )
        {
            if(m_Targets[i].target == target)
            {
                return m_Targets[i];
            }
        }
        return null;
    }

    void RemoveTargets()
    {
        int i = 0;
        while(i < m_Targets.Count)
        {
            // A target unseen for more than 0.1 seconds frees its slot. If it comes back it is
            // treated as new and can be hit at once.
            if(Time.time - m_Targets[i].last_mark_time > 0.1f)
            {
                m_Targets.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    void LateUpdate()
    {
        if (m_Enable)
        {
            BindEffectPosition();
        }
    }

    protected override void OnAwake()
    {
        m_Wuqi = Utilities.FindWithTag("wuqi_thorn");
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();

        m_Targets.Clear();
        // Both particle controllers start stopped and m_Enable starts false, so nothing happens
        // until Enable is called.
        m_ThornPS.Initialize(m_ThornEffect, true);
        m_ThornPS.Stop();
        m_ThornHitPS.Initialize(m_ThornHitEffect, true);
        m_ThornHitPS.Stop();

        m_Enable = false;
    }

	protected override void OnUpdate ()
    {
        // After Disable(cooldown), the first update more than cooldown seconds later re-enables
        // the thorn. Enable clears m_AutoEnable, so this fires once per Disable.
        if(m_AutoEnable && Time.time - m_DisableTime > m_AutoEnableTime)
        {
            Enable();
        }

        if(m_Enable)
        {
            if(CalculateDamage())
            {
                m_ThornHitPS.Play();
            }
            else if(m_ThornHitPS.IsPlaying())
            {
                m_ThornHitPS.Stop();
            }
        }

        base.OnUpdate();
    }

    protected override void OnCasterDead()
    {
        // Clears the tracked targets only, without calling the base handler.
        m_Targets.Clear();
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        base.OnEditorDraw();
    }

    public bool IsAlreadyTarget(SkillCaster target)
    {
        return FindTarget(target) != null;
    }

    public void Disable(float cooldown)
    {
        m_ThornPS.Stop();
        m_ThornHitPS.Stop();
        m_Enable = false;
        m_AutoEnable = true;
        m_AutoEnableTime = cooldown;
        m_DisableTime = Time.time;
    }

    public void Enable()
    {
        m_ThornPS.Play();
        m_Enable = true;
        m_AutoEnable = false;
    }

    public bool IsEnabled()
    {
        return m_Enable;
    }
}
