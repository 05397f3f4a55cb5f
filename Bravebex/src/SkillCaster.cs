/*
 * Base class for combat objects that spawn skill prefabs and take hits. OnAwake gathers sibling
 * components and builds the cooldown table. OnStart caches one BaseAttack per skill, resets battle
 * data and cooldowns, and sets the initialized flag that IsAlived needs. OnUpdate ticks cooldowns,
 * refreshes grounding and dust, and takes invincibility from the buff pool. OnGetAttack filters
 * hits, computes damage, shows text and effects, and calls OnDie once life reaches zero. The
 * protocol methods are defaults that subclasses can override.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Model;

public class SkillCaster : GroundLiveObject
{
    // ==================================================
    // public properties
    // ==================================================
    public List<GameObject> m_Skills;
    public List<Vector2> m_CoolDown;
    public float m_ShieldDamageRatio;
    public bool m_ShowDamageText = false;

    [HideInInspector]
    public bool m_EnterBreakTrigger = false;
    public float m_BreakAttackOffset;

    protected CoolDownTable m_CoolDownTable;
    protected List<BaseAttack> m_Attacks;
    protected CasterState m_CasterState;
    protected bool m_Initialized;

    public FaceDirection m_FaceDirection = FaceDirection.Left;

    /// <summary>
    /// Returns null for an out-of-range id. A skill object that has a parent spawns at its own
    /// placement; an unparented one spawns at this caster's position and rotation. The spawned
    /// BaseAttack is given this caster as m_Caster.
    /// </summary>
    public BaseAttack CastSkill(int id)
    {
        if(id < 0 || id >= m_Skills.Count)
        {
            return null;
        }

        GameObject skill = m_Skills[id];
        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;
        if (skill.transform.parent != null)
        {
            position = skill.transform.position;
            rotation = skill.transform.rotation;
        }

        GameObject go = PoolSpawner.Spawn(skill, position, rotation, null);

        BaseAttack attack = go.GetComponentInChildren<BaseAttack>();
        attack.m_Caster = this;

        return attack;
    }
    protected WoundBlood m_WoundBlood;

    protected override void OnAwake()
    {
        base.OnAwake();
        m_WoundBlood = GetComponent<WoundBlood>();
        m_BuffPool = GetComponent<BuffPool>();
        fastbody = GetComponent<FastBody>();
        m_CoolDownTable = new CoolDownTable(m_CoolDown);
    }

    protected override void OnStart()
    {
        // cache skills
        m_Attacks = new List<BaseAttack>();
        // A null skill is logged and skipped, so it adds no entry. A skill without a BaseAttack is
        // logged but still adds a null entry.
        foreach (var skill in m_Skills)
        {
            if (skill == null)
            {
                Debuger.LogError(name + ": skill can't be None."); continue;
            }
            BaseAttack attack = Utilities.GetComponentInChildren<BaseAttack>(skill);
            if(attack == null)
            {
                Debuger.LogError("Can't find BaseAttack component in:" + skill.name);
            }
            m_Attacks.Add(attack);
        }
        // reset data
        m_BattleData.Reset();
        m_CoolDownTable.Reset();
        EmitDust(false);

        m_EnterBreakTrigger = false;
        m_CasterState = CasterState.Normal;

        // Set last. Until OnStart has run, IsAlived returns false whatever the life value.
        m_Initialized = true;
    }
    protected override void OnUpdate()
    {
        m_CoolDownTable.Update();
        // Without a ground check, m_Grounded keeps its previous value.
        if(m_GroundCheck != null)
        {
            m_Grounded = OnGroundCheck();
        }
        EmitDust(CanEmitDust() && IsAlived());

        // This refresh runs only while the caster is alive, so it never overwrites the Dead state
        // with Normal or Invincible.
        if (m_BuffPool != null && IsAlived())
        {
            m_CasterState = m_BuffPool.Buff.Invincible ? CasterState.Invincible : CasterState.Normal;
        }
    }

    /// <summary>
    /// Returning true lets OnGetAttack mark the caster Dead. An override that returns false leaves
    /// the state Normal, so a later hit at zero life calls OnDie again.
    /// </summary>
    protected virtual bool OnDie(BaseAttack attack)
    {
        if (m_DieEffect != null)
        {
            PoolSpawner.Spawn(m_DieEffect, transform.position, transform.rotation, null);

        }
        if (m_BuffPool != null)
        {
            m_BuffPool.ClearBuffs();
        }
        OnOutBreakTrigger();
        return true;
    }

    public virtual DamageResult OnGetAttack(BaseAttack attack)
    {
        var result = new DamageResult();

        // Inactive objects, immune targets and any state other than Normal (such as Invincible or
        // Dead) get a default DamageResult with no side effects.
        if (!gameObject.activeSelf || IsImmuneAttack(attack) || m_CasterState != CasterState.Normal)
        {
            return result;
        }

        // Wound blood plays even when the attack then deals zero damage.
        if (!IsRaging() && m_WoundBlood != null)
        {
            m_WoundBlood.Play();
        }

        // Calculate damage
        if (attack.IsAttackImmuned)
        {
            // An immuned attack skips DamageCalculator and reports 0 normal damage in the attack's
            // text colour, so no damage effect spawns below.
            result.value = 0;
            result.type = DamageResultType.eNormal;
            result.color = attack.m_DamageTextColor;
        }
        else
        {
            result = DamageCalculator.Instance.Calculate(attack, this);
        }

        ShowText(attack, result);

        // Emit damage effect
        if (result.value > 0 && attack.m_DamageEffect != null)
        {
            PoolSpawner.Spawn(attack.m_DamageEffect, GetDamageEffectCenter(), transform.rotation, null);
        }

        // OnDie succeeds at most once per death: once it returns true the state is Dead, and the
        // state check at the top rejects any further hits.
        if (m_BattleData.LifeCur == 0 && m_CasterState != CasterState.Dead)
        {
            if (OnDie(attack))
            {
                m_CasterState = CasterState.Dead;
            }
        }

        return result;
    }



    #region Protocol

    public virtual bool IsImmuneAttack(BaseAttack attack) { return false; }
    /// <summary>
    /// Requires all three: OnStart has run, life is above zero, and the object is active.
    /// </summary>
    public override bool IsAlived() { return m_Initialized && m_BattleData.LifeCur > 0 && gameObject.activeSelf; }
    public virtual float GetCurCountDown(int id) { return m_CoolDownTable.GetCurCountDown(id); }
    public virtual float GetMaxCountDown(int id) { return m_CoolDownTable.GetMaxCountDown(id); }
    public virtual float GetShieldDamageRatio() { return m_ShieldDamageRatio; }
    public virtual bool IsStunned() { return false; }

    public virtual void OnKill(SkillCaster target) { }

    public virtual void OnSkillStart(BaseAttack attack) { }
    public virtual void OnSkillEnd(BaseAttack attack) { }
    public virtual void OnComboAttackEnd(BaseAttack attack) { }
    public virtual void OnAttackEnd(BaseAttack attack) { }

    public virtual bool CanBeBreakAttack() { return false; }
    public virtual void OnInBreakTrigger() { }
    public virtual void OnOutBreakTrigger() { }

    public virtual void IncrementComboHit(int count) { }

    /// <summary>
    /// When true, OnGetAttack skips the wound blood effect.
    /// </summary>
    public virtual bool IsRaging() { return false; }


    #endregion

    private void ShowText(BaseAttack attack, DamageResult damage)
    {
        // Text shows only when this caster and the attack both allow it and a UI instance exists.
        if(m_ShowDamageText && attack.GetShowDamageText() && UIInterface.Instance != null)
        {
            UIInterface.Instance.ShowDamageText(transform.position, damage);
        }
    }
}
