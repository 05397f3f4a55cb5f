/*
 * Runs a thorn attack that repeatedly damages living casters overlapping an attack box around this
 * object, but only while enabled. OnStart leaves the thorns disabled, so they become active only
 * through Enable or when the cooldown set by Disable runs out. Each frame OnUpdate calls
 * CalculateDamage, which registers up to vo.m_MaxTargetCount targets, gives each its own damage
 * interval and then drops targets that are no longer overlapped. The hit effect plays while
 * anything is being hit, and LateUpdate moves the effects to m_Wuqi.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
	public class ThornAttackMO : SkillAttackMO
	{
		public Transform modelRoot;
		private GameObject m_Wuqi;
		private bool m_Enable;
		private bool m_AutoEnable;
		private float m_AutoEnableTime;
		private float m_DisableTime;
		private bool bInvalideDamageCalculate = false;
		/// <summary>
		/// Per-victim bookkeeping: last_hit_time gates damage by vo.m_DamageInterval, and
		/// last_mark_time records the last time the target was seen in the box, which RemoveTargets
		/// uses to expire it.
		/// </summary>
		private class Target
		{
			public SkillCasterMO target;
			public float last_hit_time;
			public float last_mark_time;
		}
		/// <summary>
		/// Never grows past vo.m_MaxTargetCount, because CalculateDamage adds entries only while
		/// Count is below that cap.
		/// </summary>
		private List<Target> m_Targets = new List<Target>();
		private PSController m_ThornPS = new PSController();
		private PSController m_ThornHitPS = new PSController();
		private ThornAttackVO vo;


		protected override void OnAwake()
		{
			base.OnAwake();
			vo = GetComponent<ThornAttackVO>();
			ValueObject = vo;
			// Found by tag under modelRoot; LateUpdate binds the effect position to it every
			// enabled frame.
			m_Wuqi = Utilities.FindWithTag("wuqi_thorn", modelRoot);
		}

		protected override void OnStart()
		{
			base.OnStart();
			m_Targets.Clear();
			m_ThornPS.Initialize(vo.m_ThornEffect, true);
			m_ThornPS.Stop();
			m_ThornHitPS.Initialize(vo.m_ThornHitEffect, true);
			m_ThornHitPS.Stop();
			m_Enable = false;
			m_DisableTime = 0;
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			// Example: Disable(2) at Time.time 10 calls Enable on the first frame after 12; Enable
			// clears m_AutoEnable, so this fires once per Disable.
			if (m_AutoEnable && (Time.time - m_DisableTime > m_AutoEnableTime))
			{
				Enable();
			}
			// The hit effect keeps playing while at least one tracked target overlaps this frame,
			// and stops on the first frame with none.
			if (m_Enable && !bInvalideDamageCalculate)
			{
				if (CalculateDamage())
				{
					m_ThornHitPS.Play();
				}
				else if (m_ThornHitPS.IsPlaying())
				{
					m_ThornHitPS.Stop();
				}
			}
		}

		/// <summary>
		/// Runs after every Update of the frame, so the binding uses positions already settled for
		/// this frame.
		/// </summary>
		void LateUpdate()
		{
			if (m_Enable)
			{
				vo.BindEffectPosition(m_Wuqi);
			}
		}

		protected override void OnCasterDead()
		{
			// Forgets all hit timers, so any caster hit later is treated as new and takes damage
			// on its first overlap.
			m_Targets.Clear();
		}

		protected override void OnEditorDraw()
		{
			Gizmos.color = UnityEngine.Color.yellow;
			if (vo == null)
			{
				vo = GetComponent<ThornAttackVO>();
			}
			Bounds area = Utilities.TransformBounds(transform, vo.m_AttackArea);
			Gizmos.DrawWireCube(area.center, area.size);


			base.OnEditorDraw();
		}

		public bool IsAlreadyTarget(SkillCasterMO target)
		{
			return (FindTarget(target) != null);
		}

		/// <summary>
		/// cooldown is in seconds, counted from now; until it passes the thorns neither damage nor
		/// show effects.
		/// </summary>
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

		public override bool InRange(SkillCasterMO caster, out PositionSide relativePos)
		{
			if (vo == null)
			{
				vo = GetComponent<ThornAttackVO>();
			}
			Bounds casterSceneBounds = Utilities.TransformBounds(caster.transform, vo.m_AttackArea);
			return InSkillCasterRange(caster, casterSceneBounds, out relativePos);
		}

		/// <summary>
		/// true turns damage calculation on; calling with no argument turns it off. Enable, Disable
		/// and the thorn effect are unaffected by this flag.
		/// </summary>
		public void SetDamageCalculateStatus(bool value=false)
		{
			bInvalideDamageCalculate = !value;
		}

		private Target FindTarget(SkillCasterMO target)
		{
			for (int i = m_Targets.Count, j = 0; j < i; j++)
			{
				if (m_Targets[j].target == target)
				{
					return m_Targets[j];
				}
			}
			return null;
		}

		private void RemoveTargets()
		{
			int i = 0;
			while (i < m_Targets.Count)
			{
				// Drops targets not marked in the last 0.1 s; for example, one marked at 5.0 is
				// removed at 5.15. This frees slots under the cap. The index only advances when
				// nothing is removed, so the entry that shifts down is not skipped.
				if ((Time.time - m_Targets[i].last_mark_time) > 0.1f)
				{
					m_Targets.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		private bool CalculateDamage()
		{
			Bounds sceneBounds = Utilities.TransformBounds(transform, vo.m_AttackArea);
			// Results go into the shared Utilities.CachedFastbodies buffer, and only the first
			// caster_count entries are valid for this call.
			int caster_count = FastPhysics.Instance.OverlapAreaNonAlloc(sceneBounds.min, sceneBounds.max, Utilities.CachedFastbodies, (int)vo.m_Caster.m_TargetLayer);
			bool hitTarget = false;
			for (int j = 0; j < caster_count; j++)
			{
				FastBody hitBody = Utilities.CachedFastbodies[j];
				SkillCasterMO caster = hitBody.GetComponent<SkillCasterMO>();
				if (caster == null || !caster.IsAlived())
				{
					continue;
				}
				Target hitTargetInfo = FindTarget(caster);
				// Once the cap is full, extra overlapping casters get no entry and so take no
				// damage until a slot frees up.
				if (hitTargetInfo == null && m_Targets.Count < vo.m_MaxTargetCount)
				{
					hitTargetInfo = new Target();
					hitTargetInfo.target = caster;
					// A start time of -1000 makes the interval check below pass at once, so a new
					// target is hit on its first frame.
					hitTargetInfo.last_hit_time = -1000;
					hitTargetInfo.last_mark_time = -1000;
					m_Targets.Add(hitTargetInfo);
				}
				if (hitTargetInfo != null)
				{
					// Example: with an interval of 0.5 and a last hit at 3.0, the next hit lands
					// on the first frame after 3.5.
					if ((Time.time - hitTargetInfo.last_hit_time) > vo.m_DamageInterval)
					{
						caster.OnGetAttack(this);
						hitTargetInfo.last_hit_time = Time.time;
					}
					// The mark is refreshed on every overlapped frame whether or not damage
					// landed, which keeps the target from being dropped by RemoveTargets.
					hitTargetInfo.last_mark_time = Time.time;
					hitTarget = true;
				}
			}
			RemoveTargets();
			return hitTarget;
		}
	}
}
