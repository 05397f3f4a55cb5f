/*
 * An area attack that, after an optional damage delay, overlaps m_AttackArea with the caster's
 * target layer on each update and hits living casters. It limits each caster to one hit per
 * m_DamageInterval through the m_Targets list. m_CurrentCombo selects the ComboParam used for
 * damage scaling, push-back, thorn cooldown, shake, sound, effects and slow motion.
 * InitializeEffects reads it in OnStart, so the combo must be set before start to pick matching
 * visuals. Base skill start and end run only on the first and last combo. Each target gets
 * OnComboAttackEnd once on the last combo and OnAttackEnd when the attack ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class SweepAttack : BaseAttack
{
    public Bounds m_AttackArea = new Bounds(Vector3.zero, Vector3.one);
    public List<ComboParam> m_ComboParams;
    public bool m_FollowCaster = false;
    public bool m_HitOnce = false;
    public bool m_CanBeShield = false;
    public float m_HitEnergy = 0.0f;
    public BaseAttack m_TriggerAttack = null;
    public float m_TriggerAttackProbability = 0.0f;
    public float m_TriggerAttackMinInterval = 0.0f;
    /// <summary>
    /// This is the minimum number of seconds between hits on the same caster. With the default of
    /// 100, a caster stays unhit for 100 seconds after a hit while it remains in the list.
    /// </summary>
    public float m_DamageInterval = 100.0f;
    public float m_TriggerAttackDamageRatio;
    public bool m_CanHitAnger = true;

    protected float m_StartTime;
    protected int m_CurrentCombo;
    bool m_Hitted = false;
    bool m_HitTested = false;
    float m_DamageDelay = 0.0f;
    float m_ShieldDamageFactor = 0.0f;

    protected List<Target> m_Targets = new List<Target>();

    /// <summary>
    /// One entry per caster this attack has hit, recording the time of its last hit and whether
    /// OnComboAttackEnd was already sent to it.
    /// </summary>
    protected class Target
    {
        public SkillCaster target;
        public float last_hit_time;
        public bool notify_comboattack_end;
    }

    protected override void OnStart()
    {
        m_Hitted = false;
        m_HitTested = false;
        m_StartTime = Time.time;
        m_ShieldDamageFactor = 0.0f;

        // Clearing the list here means a restarted attack carries no hit history from its previous
        // run.
        m_Targets.Clear();

        InitializeEffects();

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        if(m_FollowCaster && m_Caster != null)
        {
            transform.position = m_Caster.transform.position;
        }

        // Nothing is tested until m_DamageDelay seconds after start; SetDamageDelay sets this
        // value.
        if(Time.time - m_StartTime < m_DamageDelay)
        {
            return;
        }

        // With m_HitOnce set, only the first update past the delay runs the overlap test.
        if(m_HitOnce && m_HitTested)
        {
            return;
        }

        bool hitted_once = false;
        int hit_count = 0;
        Vector3 effect_pos = Vector3.zero;

        Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
        int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max
                        , Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
        // Computed before the hit loop so that every OnGetAttack in this update can read it
        // through GetShieldFactor.
        m_ShieldDamageFactor = CalculateShieldDamageFactor(Utilities.CachedFastbodies, count);
        // At most one ProtectShield in the overlap is despawned per update, and IsAttackImmuned
        // records whether one was found.
        IsAttackImmuned = FindAndDeleteOneProtectShield(Utilities.CachedFastbodies, count);

        for (int i = 0; i < count; ++i)
        {
            FastBody other = Utilities.CachedFastbodies[i];
            SkillCaster el = other.GetComponent<SkillCaster>();
            if(el == null || !el.IsAlived())
                continue;

            bool newTarget = false;
            Target target = FindTarget(el);
            if(target == null)
            {
                target = new Target();
                target.target = el;
                // A new target's last hit time starts far in the past, so the interval test passes
                // on first contact. The target joins m_Targets only if OnGetAttack returns true.
                target.last_hit_time = -1000.0f;
                target.notify_comboattack_end = false;
                newTarget = true;
            }

            if(target != null && Time.time - target.last_hit_time > m_DamageInterval)
            {
                // A false return leaves the hit time unchanged and keeps a new target out of the
                // list, so it is tried again on the next update.
                if (el.OnGetAttack(this))
                {
                    target.last_hit_time = Time.time;
                    if (!m_Hitted)
                    {
                        // hitted_once is true only on the update that lands this start's first
                        // hit. That limits the hit effect, trigger attack and anger gain below to
                        // once per start.
                        hitted_once = true;
                        m_Hitted = true;
                    }

                    if(newTarget)
                    {
                        m_Targets.Add(target);
                    }

                    effect_pos += el.GetDamageEffectCenter();
                    ++hit_count;
                }
            }
        }

        // Reported even when hit_count is 0.
        m_Caster.IncrementComboHit(hit_count);

        RemoveTargets();

        if (hitted_once)
        {
            // Averages the damage effect centres of every caster hit this update; hit_count is
            // nonzero because a hit set hitted_once. For example, centres (1,0,0) and (3,2,0) give
            // (2,1,0).
            effect_pos /= hit_count;

            if(m_ComboParams.Count > 0)
            {
                ComboParam param = m_ComboParams[m_CurrentCombo];
                HitEffect effect = param.Hit;
                if(effect.Effect)
                {
                    effect.Effect.transform.position = effect_pos;
                    effect.Effect.SetActive(true);
                }
            }

            if(m_TriggerAttack != null)
            {
                CharacterController2D.Instance.TryTriggerAttack(m_TriggerAttack, effect_pos, m_TriggerAttackMinInterval, m_TriggerAttackProbability, m_TriggerAttackDamageRatio);
            }
            if (m_CanHitAnger)
            {
                CharacterController2D.Instance.IncreaseAngle(CharacterController2D.Instance.m_HitAngle);
            }
        }

        // Runs on every update of the last combo, but the per-target flag means each target is
        // notified only once.
        if(IsLastCombo())
        {
            NotifyComboAttackEnd();
        }

        m_HitTested = true;
        base.OnUpdate();
    }

    protected override void OnEnd()
    {
        int sz = m_Targets.Count;
        for (int i = 0; i < sz; ++i )
        {
            if( (m_Targets[i] != null)
                && m_Targets[i].target.IsAlived() )
            {
                m_Targets[i].target.OnAttackEnd(this);
            }
        }

        m_Targets.Clear();

        base.OnEnd();
    }

    /// <summary>
    /// The base skill start runs only for combo 0, and the base skill end only for the last combo,
    /// so a chain of combos acts as one skill.
    /// </summary>
    protected override void OnSkillStart()
    {
        if (m_CurrentCombo == 0)
        {
            base.OnSkillStart();
        }
    }

    protected override void OnSkillEnd()
    {
        if(IsLastCombo())
        {
            base.OnSkillEnd();
        }
    }

    /// <summary>
    /// The attack despawns itself as soon as its caster dies, before the base handling runs.
    /// </summary>
    protected override void OnCasterDead()
    {
        poolable.DeSpawn();
        base.OnCasterDead();
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Bounds bounds = Utilities.TransformBounds(transform, m_AttackArea);
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        base.OnEditorDraw();
    }

    /// <summary>
    /// These combo getters index m_ComboParams by m_CurrentCombo whenever the list is non-empty and
    /// otherwise fall back to base values.
    /// </summary>
    public override float GetThornCoolDownTime()
    {
        if(m_ComboParams.Count > 0)
        {
            return m_ComboParams[m_CurrentCombo].ThornCooldownTime;
        }
        else
        {
            return base.GetThornCoolDownTime();
        }
    }

    public override float GetBaseDamage()
    {
        if (m_ComboParams.Count > 0)
        {
            // Scales the base damage by the combo's coefficient. For example, a DamageCoef of 1.5
            // on a base of 20 gives 30.
            return m_ComboParams[m_CurrentCombo].DamageCoef * base.GetBaseDamage();
        }
        else
        {
            return base.GetBaseDamage();
        }
    }

    public override float GetRatioDamage()
    {
        if (m_ComboParams.Count > 0)
        {
            return m_ComboParams[m_CurrentCombo].DamageCoef * base.GetRatioDamage();
        }
        else
        {
            return base.GetRatioDamage();
        }
    }

    public override float GetShieldFactor()
    {
        return m_ShieldDamageFactor;
    }

    public override Vector2 GetPushBackSpeed()
    {
        if (m_ComboParams.Count > 0)
        {
            return m_ComboParams[m_CurrentCombo].PushBackSpeed;
        }

        return Vector2.zero;
    }

    /// <summary>
    /// This getter has no empty-list check; InitializeEffects calls Shake only when the list is
    /// non-empty.
    /// </summary>
    protected virtual Vector3 GetCameraShake()
    {
        return m_ComboParams[m_CurrentCombo].ShakeCamera;
    }

    public virtual bool IsLastCombo()
    {
        // With an empty combo list the comparison is against -1. Since m_CurrentCombo starts at 0,
        // this stays false unless SetCurrentCombo has stored -1.
        return m_CurrentCombo == m_ComboParams.Count - 1;
    }

    [System.Serializable]
    public class HitEffect
    {
        public GameObject Effect;
    }

    [System.Serializable]
    public class ComboParam
    {
        public float ThornCooldownTime;
        public Vector3 ShakeCamera;
        public Vector2 PushBackSpeed;
        public float SlowMotionDuration;
        public float SlowMotionScale;
        public SlowMotionOption SlowMotionTrigger;
        public GameObject Effect;
        public float DamageCoef;
        public AudioItem Sound;
        public HitEffect Hit;
    }

    protected virtual void Shake()
    {
        Vector3 shake = GetCameraShake();
        RootCamera.Instance().Shake(shake.x, shake.y, shake.z);
    }

    public void SetCurrentCombo(int combo)
    {
        // Keeps the index inside the list. With three params, 7 becomes 2 and -1 becomes 0; with
        // none, Mathf.Clamp yields -1.
        m_CurrentCombo = Mathf.Clamp(combo, 0, m_ComboParams.Count - 1);
    }

    public int GetCurrentCombo()
    {
        return m_CurrentCombo;
    }

    public void SetDamageDelay(float delay)
    {
        m_DamageDelay = delay;
    }

    public void TriggerSlowMotion()
    {
        if(m_ComboParams.Count > 0)
        {
            ComboParam param = m_ComboParams[m_CurrentCombo];
            // Slow motion starts for Always, or for OnlyAfterHit only once this start has landed a
            // hit; any other option does nothing.
            if( param.SlowMotionTrigger == SlowMotionOption.Always
                || (param.SlowMotionTrigger == SlowMotionOption.OnlyAfterHit && m_Hitted))
            {
                SceneManager.Instance.StartSlowMotion( param.SlowMotionDuration, param.SlowMotionScale, false);
            }
        }
    }

    public void NotifyComboAttackEnd()
    {
        //make all pending comboattackend
        int sz = m_Targets.Count;
        for (int i = 0; i < sz; ++i )
        {
            if(!m_Targets[i].notify_comboattack_end)
            {
                if( m_Targets[i].target && m_Targets[i].target.IsAlived())
                {
                    m_Targets[i].target.OnComboAttackEnd(this);
                }
                
                // The flag is set even for dead or missing targets, so no target is checked twice.
                m_Targets[i].notify_comboattack_end = true;
            }
        }
    }

    void InitializeEffects()
    {
        if(m_ComboParams.Count > 0)
        {
            // Turns off every combo's effect and hit effect, then turns on only the current
            // combo's effect. Sound and shake also follow the current combo.
            for ( int i = 0; i < m_ComboParams.Count; ++i )
            {
                if(m_ComboParams[i].Effect)
                {
                    m_ComboParams[i].Effect.SetActive(false);
                }

                if(m_ComboParams[i].Hit.Effect)
                {
                    m_ComboParams[i].Hit.Effect.SetActive(false);
                }
            }

            if(m_ComboParams[m_CurrentCombo].Effect)
            {
                m_ComboParams[m_CurrentCombo].Effect.SetActive(true);
            }

            SoundManager.PlayOnce(m_ComboParams[m_CurrentCombo].Sound);
            Shake();
        }
    }

    bool FindAndDeleteOneProtectShield(FastBody[] bodies, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            ProtectShield shield = bodies[i].GetComponent<ProtectShield>();
            if(shield != null)
            {
                PoolSpawner.DeSpawn(shield.gameObject);
                return true;
            }
        }

        return false;
    }

    float CalculateShieldDamageFactor(FastBody[] bodies, int count)
    {
        if(!m_CanBeShield || !m_Caster.IsGrounded())
            return 0;

        // Each living caster's shield ratio multiplies the unshielded share. Ratios 0.5 and 0.2
        // give 1 - 0.5*0.8 = 0.6, and an empty overlap gives 0.
        float factor = 1;
        for (int i = 0; i < count; ++i)
        {
            SkillCaster el = bodies[i].GetComponent<SkillCaster>();
            if (el == null || !el.IsAlived())
                continue;

            factor *= (1 - el.GetShieldDamageRatio());
        }
        return 1 - factor;
    }

    protected Target FindTarget(SkillCaster target)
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

    protected void RemoveTargets()
    {
        int i = 0;
        // Removes entries in place without advancing i after a removal, so the element shifted
        // into slot i is checked next.
        while(i < m_Targets.Count)
        {
            if(m_Targets[i].target == null || !m_Targets[i].target.IsAlived())
            {
                m_Targets.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }
}
