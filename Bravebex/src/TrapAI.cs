/*
 * A BaseAI that damages living SkillCasters overlapping its transformed m_HurtArea through its
 * DummyAttack on every live move tick, and casts random ready skills in OnThink. Each target is
 * hit at most once per m_DamageInterval, tracked in m_Targets, which is cleared on start and
 * pruned of dead entries after every test. HitTest reports no hit, mobs hit or boss hit;
 * subclasses use the result.
 */
using System.Collections.Generic;

using UnityEngine;

public class TrapAI : BaseAI
{
	private class Target
	{
		/// <summary>
		/// Pairs a caster with its last hit time, so the damage interval applies per target.
		/// </summary>
		public SkillCaster target;
		public float last_hit_time;
	}

	protected enum EHitResult
	{
		eNoHit,
		eHitMobs,
		eHitBoss
	}

	public Bounds m_HurtArea = new Bounds(Vector3.zero, Vector3.one);
	public float m_DamageInterval = 1f;

	public bool m_CanTriggerBreakAttack = false;

	public AudioItem m_AttackSound;
	public AudioItem m_GetHitSound;

	// random the animator phase.
	public bool m_RandomAnimationPhase = false;

	// touch test list
	private List<Target> m_Targets = new List<Target>();
	/// <summary>
	/// Taken from this object; without it HitTest does nothing and returns eNoHit.
	/// </summary>
	protected DummyAttack m_DummyAttack;
	private Animator animator;

	protected override void OnAwake()
	{
		m_DummyAttack = GetComponent<DummyAttack>();
		animator = GetComponent<Animator>();

		// Maybe in the child.
		if (animator == null && m_MainBody != null)
		{
			animator = m_MainBody.GetComponent<Animator>();
		}

		base.OnAwake();
	}

	protected override void OnStart()
	{
		base.OnStart();

		m_Targets.Clear();
		if (animator != null && m_RandomAnimationPhase)
		{
			// Advances the animator by a random 0 to 1 seconds, so traps spawned together animate
			// out of phase.
			animator.Update(Random.Range(0.0f, 1.0f));
		}
	}

	protected override void OnMove()
	{
		if (IsAlived())
		{
			HitTest();
		}

		base.OnMove();
	}

	protected override void OnThink()
	{
		// -1 means no skill is ready, so nothing is cast or cooled down.
		int skillID = GetRandomSkillID();
		if (skillID != -1)
		{
			m_CoolDownTable.Trigger(skillID);
			CastSkill(skillID);
		}

		base.OnThink();
	}

	protected override void OnEditorDraw()
	{
		// Render attack range
		Gizmos.color = Color.yellow;

		Bounds hurtArea = Utilities.TransformBounds(transform, m_HurtArea);
		Gizmos.DrawWireCube(hurtArea.center, hurtArea.size);

		base.OnEditorDraw();
	}

	public override bool CanBeBreakAttack()
	{
		return m_CanTriggerBreakAttack;
	}

	public override DamageResult OnGetAttack(BaseAttack attack)
	{
		DamageResult result = base.OnGetAttack(attack);
		if (result)
		{
			// Exact types only; other successful hits play no sound.
			if (attack.GetType() == typeof(BreakAttack) || attack.GetType() == typeof(SweepAttack))
			{
				SoundManager.PlayOnce(m_GetHitSound);
			}
		}

		return result;
	}

	protected EHitResult HitTest()
	{
		if (m_DummyAttack != null)
		{
			bool hitted = false;
			bool hitBoss = false;

			// get list of the objects.
			Bounds attackRange = Utilities.TransformBounds(transform, m_HurtArea);
			// Fills the shared Utilities.CachedFastbodies buffer, so only the first
			// gameObjectCount entries are read, and only before any other overlap query.
			int gameObjectCount = FastPhysics.Instance.OverlapAreaNonAlloc(attackRange.min, attackRange.max, Utilities.CachedFastbodies, m_TargetLayer);
			for (int index = 0; index < gameObjectCount; ++index)
			{
				FastBody body = Utilities.CachedFastbodies[index];
				SkillCaster enemy = body.GetComponent<SkillCaster>();
				if (enemy == null || enemy.IsAlived() == false)
				{
					continue;
				}

				Target target = FindTarget(enemy);
				if (target == null)
				{
					target = new Target();
					target.target = enemy;
					// A very old time makes the first contact hit at once.
					target.last_hit_time = -1000.0f;
					m_Targets.Add(target);
				}

				// With an interval of 1, a hit at 3.0 allows the next after 4.0. The time is
				// stamped even when OnGetAttack rejects the hit, so a rejected hit also starts the
				// wait.
				if (target != null && Time.time - target.last_hit_time > m_DamageInterval)
				{
					if (enemy.OnGetAttack(m_DummyAttack))
					{
						hitted = true;
						if (enemy is BossAI)
						{
							hitBoss = true;
						}
					}

					target.last_hit_time = Time.time;
				}
			}

			if (hitted)
			{
				TriggerAttackAnimation();
				SoundManager.PlayOnce(m_AttackSound);
			}

			RemoveTargets();
			// A boss hit takes precedence over a mob hit.
			return hitBoss ? EHitResult.eHitBoss : (hitted ? EHitResult.eHitMobs : EHitResult.eNoHit);
		}

		return EHitResult.eNoHit;
	}

	public void TriggerAttackAnimation()
	{
		// The animator may be absent, in which case no trigger is set.
		if (animator != null && !string.IsNullOrEmpty(m_DummyAttack.m_AnimationTrigger))
		{
			animator.SetTrigger(m_DummyAttack.m_AnimationTrigger);
		}
	}
	
	private Target FindTarget(SkillCaster target)
	{
		int targetCount = m_Targets.Count;
		for (int index = 0; index < targetCount; ++index)
		{
			if (m_Targets[index].target == target)
			{
				return m_Targets[index];
			}
		}

		return null;
	}

	private void RemoveTargets()
	{
		int index = 0;
		while (index < m_Targets.Count)
		{
			// remove target, if it death
			if (m_Targets[index].target == null || m_Targets[index].target.IsAlived() == false)
			{
				m_Targets.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
	}
}
