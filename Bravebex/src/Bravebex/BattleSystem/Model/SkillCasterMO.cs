/*
 * Gives a battle character its skill list, cooldowns, damage intake and death handling, and tracks
 * which skill kinds are running. OnAwake gathers sibling components and builds the cooldown table.
 * OnStart resolves each skill prefab to its SkillAttackMO and resets battle data and cooldowns.
 * OnUpdate ticks cooldowns and derives the caster state from the invincible buff. Attacks call
 * OnGetAttack, OnDamage or OnLock on their targets: damage goes through the shared calculator, and
 * a hit that leaves LifeCur at zero runs OnDie and marks the caster Dead. Skills report start and
 * end through OnSkillStart, OnSkillEnd and OnComboAttackEnd, which set and clear bits in hcs.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Controller;

namespace Bravebex.BattleSystem.Model
{
	public class SkillCasterMO : GroundLiveObject
	{
		[HideInInspector]
		public SkillCasterVO skillValueObject;
		
		[HideInInspector]
		public bool m_EnterBreakTrigger;
        [HideInInspector]
        public ChrAnimationController animController;
		//玩家皮肤
		public GameObject m_Mounts;
		/// <summary>
		/// Built in OnAwake from the VO's cooldown settings, reset in OnStart and advanced once per
		/// OnUpdate. GetCurCountDown and GetMaxCountDown read from it by skill id and pass that id
		/// straight through with no range check here.
		/// </summary>
		[HideInInspector] // 由CoolDownTable管理
		public CoolDownTable m_CoolDownTable;
		
		protected List<SkillAttackMO> m_Attacks;
		protected SweepAttackMO[] m_CurrentAttacks = new SweepAttackMO[10];

        /// <summary>
        /// Holds Normal, Invincible or Dead in this class. OnGetAttack ignores every attack unless
        /// this is Normal, while OnDamage and OnLock do not test it.
        /// </summary>
        protected CasterState m_CasterState;
		protected WoundBlood m_WoundBlood;
		
		protected bool m_Initialized;
		protected float m_fMoveSpeed;
        public BattleInfoCtl.HostCharacterSkillStatus curSkillStatus { get { return hcs; } }
        /// <summary>
        /// Bit set of the skill kinds currently running, with one flag per recognised attack type.
        /// OnSkillStart ORs flags in, and OnSkillEnd or OnComboAttackEnd masks them out.
        /// </summary>
        protected BattleInfoCtl.HostCharacterSkillStatus hcs;

		protected override void OnAwake()
		{
			base.OnAwake();
			
			// A SkillCasterVO must sit on the same GameObject, since the next line dereferences
			// it. The animator may be on any child.
			skillValueObject = GetComponent<SkillCasterVO>();
		    skillValueObject.animator = GetComponentInChildren<Animator>();
			
			m_SpeechOffset = skillValueObject.m_SpeechOffset;
			
			m_WoundBlood = GetComponent<WoundBlood>();
			
			m_BuffPool = GetComponent<BuffPool>();
           
			fastbody = GetComponent<FastBody>();
			
			// Created in OnAwake, so OnStart's Reset and any countdown query that runs before
			// OnStart find it.
			m_CoolDownTable = new CoolDownTable(skillValueObject.m_CoolDown);
			
		}
		
		protected override void OnStart()
		{
			base.OnStart();
			
			// Entries line up with m_Skills by index except where a skill prefab is null: that
			// entry is skipped, while a prefab lacking a SkillAttackMO still adds a null entry.
			m_Attacks = new List<SkillAttackMO> ();
			for (int i = 0; i < skillValueObject.m_Skills.Count; i++)
			{
				GameObject skill = skillValueObject.m_Skills[i];
				if(skill == null)
				{
					Debuger.LogError(name + ": skill can't be None.");
					continue;
				}
				
				SkillAttackMO attack = Utilities.GetComponentInChildren<SkillAttackMO>(skill);
				if(attack == null)
				{
					Debuger.LogError("Can't find SkillCasterMO component in:" + skill.name);
				}
				m_Attacks.Add(attack);
			}
			
			// Battle data and cooldowns are reset on each start, so the caster begins with fresh
			// values.
			m_BattleData.Reset();
			m_CoolDownTable.Reset();
			
			EmitDust(false);

            m_EnterBreakTrigger = false;
            m_CasterState = CasterState.Normal;

			// Set last, so the flag is true only once the attack list, data and state are ready.
			m_Initialized = true;
		}
		
		protected override void OnUpdate()
		{
			
			base.OnUpdate();
			
			// Cooldowns advance every frame whether or not the caster is alive or invincible.
			m_CoolDownTable.Update();
			
			// The buff decides the state only while IsAlived() holds, so outside that the state
			// written by the damage methods is left as it is.
			if(m_BuffPool != null && IsAlived())
			{
				m_CasterState = m_BuffPool.Buff.Invincible ? CasterState.Invincible : CasterState.Normal;
			}
            // animController is not assigned in this class, so its per-frame update runs only when
            // something else has set it.
            if(animController!=null)
            animController.OnUpdate();
		}
		
		//返回false则不处理摔战或死亡等后续处理
		protected virtual bool OnDie(SkillAttackMO attack)
		{
			// Stops bleeding, spawns the death effect, clears buffs and leaves any break trigger.
			// An override that returns false keeps OnGetAttack and OnDamage from marking the
			// caster Dead.
			if(m_WoundBlood != null)
			{
				m_WoundBlood.Stop();
			}
			
			if(m_DieEffect != null)
			{
				PoolSpawner.Spawn(m_DieEffect, transform.position, transform.rotation, null);
			}
			if(m_BuffPool != null)
			{
				m_BuffPool.ClearBuffs();
			}
			
			OnOutBreakTrigger();
			
			return true;
			
		}
		
		public virtual void IncreaseAngle(float angle)
		{
			if(IsAlived())
			{
				// Adds to current power, capped at PowerMax: with PowerCur 80, PowerMax 100 and
				// angle 30 the result is 100, not 110. Casters that are not alive gain nothing.
				m_BattleData.PowerCur = Mathf.Min (m_BattleData.PowerCur + angle, m_BattleData.PowerMax);
			}
		}
		
		public virtual float GetCurCountDown(int id)
		{
			return m_CoolDownTable.GetCurCountDown(id);
		}
		
		public virtual float GetMaxCountDown(int id)
		{
			return m_CoolDownTable.GetMaxCountDown(id);
		}
        /// <summary>
        /// 增加连击数
        /// </summary>
		public virtual void IncrementComboHit(int count) { }
		
		public virtual SkillAttackMO CastSkill(int id)
		{
			// Out-of-range ids return null, so callers must check the result before using it.
			if(id < 0 || id >= skillValueObject.m_Skills.Count)
			{
				return null;
			}
			
			GameObject skillPrefab = skillValueObject.m_Skills[id];
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			// A skill entry that has a parent spawns at its own world position and rotation, while
			// a root prefab spawns at the caster's pose.
			if(skillPrefab.transform.parent != null)
			{
				pos = skillPrefab.transform.position;
				rot = skillPrefab.transform.rotation;
			}
			
			GameObject skill = PoolSpawner.Spawn(skillPrefab, pos, rot, null);
			SkillAttackMO attack = skill.GetComponentInChildren<SkillAttackMO>();
			
			// The spawned attack learns its caster here. Attack code reads m_Caster for its target
			// layer, buffs, movement and hit counting.
			attack.ValueObject.m_Caster = this;
			
			return attack;
		}
		public virtual bool CanBeBreakAttack() { return false; }
        public virtual bool IsAttackBreakWindow() { return false; }
		
		// 打断动作触发
		public virtual void OnInBreakTrigger() { }
		public virtual void OnOutBreakTrigger() { }
		public virtual bool IsRaging() { return false; }
		public virtual bool IsImmuneAttack(SkillAttackMO attack) { return false; }
		
		///////以下函数用于显示伤害，HUD的显示
		protected void ShowText(SkillAttackMO attack, DamageResult damage)
		{
			// Damage text appears only when this caster's flag, the attack's flag and an existing
			// UI instance all allow it.
			if(skillValueObject.m_ShowDamageText && attack.ValueObject.GetShowDamageText() && UIInterface.Instance != null)
			{
				UIInterface.Instance.ShowDamageText( transform.position, damage);
			}
		}
		
		//被攻击时
		public virtual DamageResult OnGetAttack(SkillAttackMO attack)
		{
			// An empty DamageResult comes back for inactive objects, immune casters and any state
			// other than Normal, which covers both Invincible and Dead.
			DamageResult result = new DamageResult();
			
			if(!this.gameObject.activeSelf || IsImmuneAttack(attack) || m_CasterState != CasterState.Normal)
			{
				return result;
			}
			
			// Raging casters get no bleeding effect but still take the damage below.
			if(!IsRaging() && m_WoundBlood != null)
			{
				m_WoundBlood.Play();
			}

		    // Death is checked only after the calculation, text and effect, so a killing hit still
		    // shows its number and damage effect.
		    result =((DamageCalF1)DamageCalculator.Instance).Calculate(attack, this);
			
			ShowText(attack, result);
			
			if(result.value > 0 && attack.ValueObject.m_DamageEffect != null)
			{
				PoolSpawner.Spawn(attack.ValueObject.m_DamageEffect, GetDamageEffectCenter(), transform.rotation, null);
			}

		    // The Dead test keeps OnDie from running again for a caster already marked Dead. A
		    // false return from OnDie leaves the state unchanged.
		    if (m_BattleData.LifeCur == 0 && m_CasterState != CasterState.Dead &&  OnDie(attack))
		    {
		            m_CasterState = CasterState.Dead;
		    }
			return result;
		}

        //被坐骑锁住，捉起来
        public virtual DamageResult OnLock(SkillAttackMO attack)
        {
            // OnLock deals no damage. It reports eNormal when the target is active and not immune,
            // and an empty result otherwise, without looking at the caster state.
            DamageResult result = new DamageResult();
            if (!this.gameObject.activeSelf || IsImmuneAttack(attack))
            {
                return result;
            }
            result.type=DamageResultType.eNormal;
            return result;
        }

	    public virtual DamageResult OnDamage(SkillAttackMO attack)
	    {
	        DamageResult result = new DamageResult();

	        // Unlike OnGetAttack, this path does not test m_CasterState, so the Invincible state
	        // set in OnUpdate does not block it here.
	        if (!this.gameObject.activeSelf || IsImmuneAttack(attack))
	        {
	            return result;
	        }

	  
	        if (!IsRaging() && m_WoundBlood != null)
	        {
	            m_WoundBlood.Play();
	        }

	        result = ((DamageCalF1)DamageCalculator.Instance).Calculate(attack, this);

	        ShowText(attack, result);

	        if (result.value > 0 && attack.ValueObject.m_DamageEffect != null)
	        {
                //播放受伤后效果
	            PoolSpawner.Spawn(attack.ValueObject.m_DamageEffect, GetDamageEffectCenter(), transform.rotation, null);
	        }

	        // Same death rule as OnGetAttack: a zero-life hit on a caster not yet Dead runs OnDie
	        // and, if it returns true, marks the caster Dead.
	        if (m_BattleData.LifeCur == 0 && m_CasterState != CasterState.Dead &&  OnDie(attack))
	        {
              m_CasterState = CasterState.Dead;
	        }
	        return result;
	    }

        public virtual void OnSkillStart(SkillAttackMO skillObject)
        {
            // Type matching is exact, so an unlisted type or a subclass of a listed one sets no
            // bit of its parent's kind. For example, SmallJetAttackMO, though derived from
            // SweepAttackMO, sets only HCS_SMALLJET.
            if (skillObject.GetType() == typeof(SweepAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_SWEEP;
            }
            else if (skillObject.GetType() == typeof(BreakAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_BREAK;
            }
            else if (skillObject.GetType() == typeof(SmallJetAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_SMALLJET;
            }
            else if (skillObject.GetType() == typeof(BigJetAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_BIGJET;
            }
            else if (skillObject.GetType() == typeof(DuelAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_BUELATTACK;
            }
            else if (skillObject.GetType() == typeof(ParryAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_PARRY;
            }
            else if (skillObject.GetType() == typeof(ShockAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_SHOCK;
            }
            else if (skillObject.GetType() == typeof(WhirlAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_WHIRL;
            }
            else if (skillObject.GetType() == typeof(WaveAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_WAVE;
            }
            else if (skillObject.GetType() == typeof(ShadowAttackMO))
            {
                hcs |= BattleInfoCtl.HostCharacterSkillStatus.HCS_SHADOW;
            }
        }

        public virtual void OnSkillEnd(SkillAttackMO skillObject)
        {
            if (skillObject.GetType() == typeof(SweepAttackMO))
            {
                // Clearing ANDs hcs with the complement of one flag. With hcs holding SWEEP and
                // PARRY, ending a sweep leaves only PARRY, so other running skills keep their
                // bits.
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SWEEP;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(BreakAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BREAK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(SmallJetAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SMALLJET;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(BigJetAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BIGJET;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(DuelAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BUELATTACK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ParryAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_PARRY;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ShockAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SHOCK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(WhirlAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_WHIRL;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(WaveAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_WAVE;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ShadowAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SHADOW;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
        }

        public virtual void OnKill(SkillAttackMO target){ }
        public virtual void OnComboAttackEnd(SkillAttackMO skillObject)
        {
            // Clears the same flag as OnSkillEnd. SweepAttackMO calls this on each caster it hit
            // during its last combo step, so the bit is cleared in that target's hcs.
            if (skillObject.GetType() == typeof(SweepAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SWEEP;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(BreakAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BREAK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(SmallJetAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SMALLJET;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(BigJetAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BIGJET;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(DuelAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_BUELATTACK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ParryAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_PARRY;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ShockAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SHOCK;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(WhirlAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_WHIRL;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(WaveAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_WAVE;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
            else if (skillObject.GetType() == typeof(ShadowAttackMO))
            {
                BattleInfoCtl.HostCharacterSkillStatus ss2 = BattleInfoCtl.HostCharacterSkillStatus.HCS_SHADOW;
                ss2 = ~ss2;
                hcs = hcs & ss2;
            }
        }

        /// <summary>
        /// SweepAttackMO.OnEnd calls this on each living target it hit. It is empty here so
        /// subclasses can override it.
        /// </summary>
        public virtual void OnAttackEnd(SkillAttackMO attack) { }
	}
}
