/*
 * A trap projectile. Idle until it passes m_TriggerPosition, it then flies at m_LaunchSpeed along
 * a fixed direction toward a road point near the player, starting slow motion near
 * m_SlowMotionPosition when break attacks are allowed. If it is damaged first and m_BounceSpeed is
 * positive, it takes the attacker as bouncer and flies back toward m_BounceTargetPosition,
 * hit-testing on the bouncer's behalf. Either ending stops the effects, shakes the camera and
 * stamps m_StartDieTime, and IsOutOfWorld then removes it after m_DieDelayTime.
 */
using System.Collections.Generic;

using UnityEngine;

public class TargetTrapAI : TrapAI
{
	public float m_TriggerPosition = 10.0f;
	public float m_LaunchSpeed = 1.0f;
	public float m_BounceTargetPosition = 9.0f;
	public float m_BounceSpeed = 0.0f;
	public AudioItem m_BounceSound;
	public AudioItem m_HitSound;

	// List of random target positions.
	public List<Vector2> m_RandomTargetOffsets;

	/// <summary>
	/// Local bounds that replace m_HurtArea only during the bounce hit test.
	/// </summary>
	public Bounds m_BounceHurtArea = new Bounds(Vector3.zero, Vector3.one);

	public Vector3 m_HitCameraShake;
	public GameObject m_HitEffect;
	public GameObject m_HitEffectAir;

	public float m_DieDelayTime = 1.0f;

	public GameObject m_MainEffect = null;

	public float m_SlowMotionPosition = 6.5f;
	public float m_SlowMotionDuation = 0.35f;
	public float m_SlowMotionScale = 0.1f;

	private PSController m_PS = new PSController();

	private Vector2 m_MoveDir = Vector2.zero;
	private bool m_Triggered = false;
	private SkillCaster m_Bouncer = null;

	/// <summary>
	/// Negative while flying; once set, all movement stops and the die delay counts from it.
	/// </summary>
	private float m_StartDieTime = 0.0f;

	private int m_SlowMotionID = 0;

	// just record target position in start.
	private Vector2 m_TargetOffset = Vector2.zero;

	protected override void OnAwake()
	{
		m_PS.Initialize(m_MainEffect, true);
		base.OnAwake();
	}

	protected override void OnStart()
	{
		base.OnStart();

		m_Bouncer = null;
		m_Triggered = false;
		m_SlowMotionID = 0;
		m_StartDieTime = -1.0f;

		// play
		m_PS.Play();

		// Random target
		if (m_RandomTargetOffsets.Count == 0)
		{
			// With no offsets configured, it falls back to (0.5, 0.5). The int overload of
			// Random.Range below excludes its upper bound, so every entry is reachable.
			m_TargetOffset = new Vector2(0.5f, 0.5f);
		}
		else
		{
			m_TargetOffset = m_RandomTargetOffsets[Random.Range(0, m_RandomTargetOffsets.Count)];
		}
	}

	protected override void OnMove()
	{
		if (!IsAlived())
		{
			return;
		}

		if (!m_Triggered && InTriggerRange())
		{
			// The direction is taken once at trigger time, so the projectile does not follow the
			// player afterwards.
			m_MoveDir = Utilities.Normalize((Vector2)(GetTargetPos() - transform.position));
			m_Triggered = true;
		}

		if (m_Triggered)
		{
			if (m_Bouncer)
			{
				if (m_StartDieTime < 0.0f)
				{
					// move backward
					Vector2 moveDist = m_MoveDir * m_BounceSpeed * Time.deltaTime;
					fastbody.position += moveDist;

					// Cache layer maks while trigger test attack.
					int cachedLayer = (int)m_TargetLayer;
					// HitTest reads these fields, so they are swapped to the bouncer's layer,
					// caster and bounce area, making damage count as the bouncer's, and restored
					// in the same tick before any other HitTest runs.
					Bounds cachedHurtArea = m_HurtArea;

					// Make a fake attack.
					m_TargetLayer = m_Bouncer.m_TargetLayer;
					m_DummyAttack.m_Caster = m_Bouncer;
					m_HurtArea = m_BounceHurtArea;

					// boss hit test or out of range test.
					if (HitTest() == EHitResult.eHitBoss || fastbody.position.x > m_BounceTargetPosition)
					{
						SpawnReboundEffect();
					}

					// Restore attack target.
					m_TargetLayer = (LayerMask)cachedLayer;
					m_DummyAttack.m_Caster = this;
					m_HurtArea = cachedHurtArea;
				}
			}
			else
			{
				if (m_StartDieTime < 0.0f)
				{
					// move forward.
					Vector2 moveDist = m_MoveDir * m_LaunchSpeed * Time.deltaTime;
					fastbody.position += moveDist;

					// trigger slow motion.
					if (m_CanTriggerBreakAttack && m_SlowMotionID == 0)
					{
						if (fastbody.position.x < m_SlowMotionPosition)
						{
							m_SlowMotionID = SceneManager.Instance.StartSlowMotion(m_SlowMotionDuation, m_SlowMotionScale, false);
						}
					}

					// hit the target or hit the ground
					if (HitTest() != EHitResult.eNoHit || fastbody.bounds.min.y < SceneManager.Instance.m_SceneLevel.RoadHeight)
					{
						SpawnHitEffect();
					}
				}
			}
		}
		else
		{
			base.OnMove();
		}
	}

	public override DamageResult OnGetAttack(BaseAttack attack)
	{
		DamageResult result = base.OnGetAttack(attack);

		// Switch bounce
		if (result && m_Bouncer == null && m_BounceSpeed > 0 && m_StartDieTime < 0.0f)
		{
			m_Bouncer = attack.m_Caster;
			Vector2 targetPosition = new Vector2(m_BounceTargetPosition, SceneManager.Instance.m_SceneLevel.RoadHeight + fastbody.bounds.size.y * 0.5f);
			m_MoveDir = Utilities.Normalize(targetPosition - fastbody.position);

			m_PS.Play();
			SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
			SoundManager.PlayOnce(m_BounceSound);
			OnOutBreakTrigger();
		}

		return result;
	}

	public override bool CanBeBreakAttack()
	{
		// No break attack after a bounce has started or after impact.
		return m_CanTriggerBreakAttack && m_Bouncer == null && m_StartDieTime < 0.0f;
	}

	protected override bool IsOutOfWorld()
	{
		// With m_DieDelayTime 1 and impact at t = 20, it counts as out of world on the first tick
		// after 21.
		if (m_StartDieTime >= 0.0f && Time.time - m_StartDieTime > m_DieDelayTime)
		{
			return true;
		}

		return base.IsOutOfWorld();
	}

	protected override void OnEditorDraw()
	{
		// Render bounce range
		Gizmos.color = Color.magenta;

		Bounds hurtArea = Utilities.TransformBounds(transform, m_BounceHurtArea);
		Gizmos.DrawWireCube(hurtArea.center, hurtArea.size);

		base.OnEditorDraw();
	}

	private Vector3 GetTargetPos()
	{
		// Just get player x position.
		Vector3 pos = CharacterController2D.Instance.transform.position;
		pos.x += m_TargetOffset.x;
		// The height ignores the player's y and is measured from the road.
		pos.y = SceneManager.Instance.m_SceneLevel.RoadHeight + m_TargetOffset.y;

		return pos;
	}

	private bool InTriggerRange()
	{
		return transform.position.x < m_TriggerPosition;
	}

	private void SpawnHitEffect()
	{
		m_PS.Stop();
		m_StartDieTime = Time.time;

		// The ground effect is used when the bottom is within 0.5 of the road, the air effect
		// otherwise.
		if (fastbody.bounds.min.y < SceneManager.Instance.m_SceneLevel.RoadHeight + 0.5f)
		{
			if (m_HitEffect != null)
			{
				PoolSpawner.Spawn(m_HitEffect, transform.position, transform.rotation, null);
			}
		}
		else
		{
			if (m_HitEffectAir != null)
			{
				PoolSpawner.Spawn(m_HitEffectAir, transform.position, transform.rotation, null);
			}
		}

		RootCamera.Instance().Shake(m_HitCameraShake.x, m_HitCameraShake.y, m_HitCameraShake.z);
		SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
		SoundManager.PlayOnce(m_HitSound);
		OnOutBreakTrigger();
	}

	private void SpawnReboundEffect()
	{
		m_PS.Stop();
		m_StartDieTime = Time.time;

		// A rebound always uses the ground effect, whatever the height.
		if (m_HitEffect != null)
		{
			PoolSpawner.Spawn(m_HitEffect, transform.position, transform.rotation, null);
		}

		RootCamera.Instance().Shake(m_HitCameraShake.x, m_HitCameraShake.y, m_HitCameraShake.z);
		SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
		SoundManager.PlayOnce(m_HitSound);
		OnOutBreakTrigger();
	}
}
