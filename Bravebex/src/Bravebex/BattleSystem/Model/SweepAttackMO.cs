/*
 * Runs one step of a sweep combo. After an optional delay, it overlaps the attack area each frame,
 * hits living casters no more often than the damage interval, and records each struck caster as a
 * Target. The first hit of a step plays the hit effects and triggers follow-ups at the average hit
 * point. The last step tells each target once that the combo ended, and OnEnd tells every
 * remaining living target the attack is over.
 */
using UnityEngine;
using Bravebex.BattleSystem.Data;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Model
{
	public class SweepAttackMO : SkillAttackMO
	{
		[System.NonSerialized] private SweepAttackVO vo;
		
		protected float m_StartTime;
		protected int m_CurrentCombo;
		
		private bool m_Hitted;//是否攻击到SkillCasterMO
        private bool m_HitTested;//是否已经进行伤害检测
		protected float m_DamageDelay;
		protected float m_ShieldDamageFactor;
		
		/// <summary>
		/// Per-target record of when the caster was last hit and whether it has been told the combo
		/// ended.
		/// </summary>
		protected class Target
		{
			public SkillCasterMO target;
			public float last_hit_time;
			public bool notify_comboattack_end;
		}
        protected List<Target> m_Targets = new List<Target>();
		
		public override bool InRange(SkillCasterMO caster, out PositionSide relativePos)
		{
			if(vo == null)
			{
				vo = GetComponent<SweepAttackVO>();
			}
			
			Bounds bounds = Utilities.TransformBounds(caster.transform, vo.m_AttackArea);
			
			return InSkillCasterRange(caster, bounds, out relativePos);
		}
		
		
		public void SetCurrentCombo(int combo)
		{
			// The combo index is clamped into the list: with three combo entries, 5 becomes 2 and
			// -1 becomes 0.
			m_CurrentCombo = Mathf.Clamp(combo, 0, vo.m_ComboParams.Count - 1);
			vo.SetCurrentCombo(m_CurrentCombo);
		}
		
		public int GetCurrentCombo()
		{
			return m_CurrentCombo;
		}
		
		public virtual bool IsLastCombo()
		{
			return m_CurrentCombo == vo.m_ComboParams.Count - 1;
		}
		
		public void SetDamageDelay(float delay)
		{
			m_DamageDelay = delay;
		}
		
		public virtual Vector2 GetPushBackSpeed()
		{
			return vo.GetPushBackSpeed(m_CurrentCombo);
		}
		
		protected override void OnAwake()
		{
			base.OnAwake();
			vo = ValueObject as SweepAttackVO;
		}
		
		protected override void OnStart()
		{	
			base.OnStart();
			
			PlayCurrentComboEffect();
		}
		
		/// <summary>
		/// Resets the per-step state, so the hit flags, the damage delay clock and the target list
		/// start over for each combo step.
		/// </summary>
		protected void PlayCurrentComboEffect()
		{
			m_Hitted = false;
            m_HitTested = false;
            m_StartTime = Time.time;
			
			m_ShieldDamageFactor = 0;
			
			m_Targets.Clear();
			
			vo.PlayEffects(m_CurrentCombo);
		}
		
		protected override void OnUpdate()
		{	
			if(vo.m_FollowCaster && vo.m_Caster != null)
			{
				transform.position = vo.m_Caster.transform.position;
			}
			
			//由于SkillHurtFrame的伤害由HitFrame产生的，之前需要等到受伤的Collider出现然后再进行碰撞检测
			if(Time.time - m_StartTime < m_DamageDelay)
			{
				return;
			}
			
			if(vo.m_HitOnce && m_HitTested)//如果只能攻击一次，那么击中后就不会再产生伤害
			{
				return;
			}
			
			bool newHitted = false;//是否是新的攻击
			int hittedCount = 0;
			Vector3 effectCenter = Vector3.zero;
			
			Bounds bounds = Utilities.TransformBounds(transform, vo.m_AttackArea);
			int n = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
			
			// The shield factor is recomputed from this pass's overlaps before any target is hit.
			m_ShieldDamageFactor = vo.CalculateShieldDamageFactor(Utilities.CachedFastbodies, n);
			for(int i = 0; i < n; ++i)
			{
				FastBody body = Utilities.CachedFastbodies[i];
				SkillCasterMO other = body.GetComponent<SkillCasterMO>();
				
				if(other == null || !other.IsAlived())
				{
					continue;
				}
				
				Target target = FindTarget(other);
				bool createTarget = false;
				
				if(target == null)
				{
					target = new Target();
					target.target = other;
					// A new record starts far in the past, so the interval test below passes on
					// first contact.
					target.last_hit_time = -1000;
					target.notify_comboattack_end = false;
					
					createTarget = true;
				}
				
				//判断两次攻击的时间间隔
				if(target != null && Time.time - target.last_hit_time > vo.m_DamageInterval )
				{
					if(other.OnGetAttack(this)) //由SkillCasterMO返回是否已经进行过攻击
					{
						target.last_hit_time = Time.time;
						
						if(!m_Hitted)
						{
							//第一次攻击，会播放攻击音效
							newHitted = true;
							m_Hitted = true;
						}
						
						if(createTarget) //没有在列表里加入，那么OnComboAttackEnd的触发会不正常
						{
							m_Targets.Add(target);
						}
						
						effectCenter += other.GetDamageEffectCenter();
						++hittedCount;
					}
				}
			}
            // Called on every detection pass, with zero when nothing was hit.
            vo.m_Caster.IncrementComboHit(hittedCount);
			
			// Drops targets that were destroyed or died, so later notifications reach only living
			// casters.
			RemoveTargets();
			
			if(newHitted)
			{
				// Averages the hit centres: hits at (0,0,0) and (2,0,0) give (1,0,0). hittedCount
				// is at least one here, because newHitted is set only together with a hit.
				effectCenter /= hittedCount;
				
				vo.PlayHitVisualEffect(m_CurrentCombo, effectCenter);
				
				vo.TryTriggerAttack(effectCenter);
				vo.IncreaseAngle();
			}
			
			// On the last step this runs on each pass, and the per-target flag keeps any caster
			// from being told more than once.
			if(IsLastCombo())
			{
				NotifyComboAttackEnd();
			}
			
			// Set even when nothing was hit, so a hit-once attack tests only its first pass after
			// the delay.
			m_HitTested = true;
			
			base.OnUpdate();
		}
		
		protected override void OnEnd()
		{
			//结束前再检测一次
			for (int i = 0, n = m_Targets.Count; i < n; ++i)
			{
				if(m_Targets[i].target != null && m_Targets[i].target.IsAlived())
				{
					m_Targets[i].target.OnAttackEnd(this);
				}
			}
			m_Targets.Clear();
			
			base.OnEnd();
		}
		
		protected override void OnSkillStart()
		{
			// Only the first combo step reports a skill start and only the last reports its end,
			// so a chain of steps counts as one skill.
			if(m_CurrentCombo == 0)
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
		
		public override void TriggerSlowMotion()
		{
			vo.TriggerSlowMotion(m_CurrentCombo);
		}
		
		public void NotifyComboAttackEnd()
		{
		 
			for (int i = 0, n = m_Targets.Count; i < n; ++i)
			{
				if(!m_Targets[i].notify_comboattack_end)
				{
					if(m_Targets[i].target != null && m_Targets[i].target.IsAlived())
					{
						m_Targets[i].target.OnComboAttackEnd(this);
					}
					m_Targets[i].notify_comboattack_end = true;
				}
			}
		}
		
		protected Target FindTarget(SkillCasterMO target)
		{
		 
			for (int i = 0, n = m_Targets.Count; i < n; ++i)
			{
				if(m_Targets[i].target == target)
				{
					return m_Targets[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Removes in place without advancing i after a removal, so the element shifted into slot i
		/// is checked next.
		/// </summary>
		protected void RemoveTargets()
		{
			int i = 0;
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
}
