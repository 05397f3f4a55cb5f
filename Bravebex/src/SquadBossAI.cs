/*
 * A boss that, once it has crossed m_InViewPosition and waited m_FistInViewWaitTime, starts a push
 * phase whenever it is in move state, not repelling and left of m_PushStartPosition. The phase
 * turns on m_BlockEdge and then alternates waiting and sliding toward -x, firing the animation
 * trigger at each switch. Leaving the zone, a repel escape or any other state cancels it, and a
 * later re-entry restarts it without the view wait. While raging it slides toward -x every tick
 * instead.
 */
using System;

using UnityEngine;

public class SquadBossAI : BossAI
{
	public float m_PushStartPosition = 5.0f;
	public float m_PushSpeed = 1.0f;
	public float m_PushDurationTime = 0.5f;
	public float m_PushWaitTime = 0.5f;
	public float m_PushFirstWaitTime = 1.0f;
	/// <summary>
	/// Seconds after first crossing m_InViewPosition before a push phase may start.
	/// </summary>
	public float m_FistInViewWaitTime = 3.0f;

	public float m_InViewPosition = 10.0f;

	// m_BlockEdge -- Player move block area.
	public GameObject m_BlockEdge;

	// Push flag.
	private bool m_PushStarted = false;
	private bool m_Pushing = false;
	private bool m_FirstInView = false;

	/// <summary>
	/// Start of the current wait or slide. The first stamp is set in the future by
	/// m_PushFirstWaitTime.
	/// </summary>
	private float m_PushStateTime = 0.0f;
	private float m_FirstInViewTime = 0.0f;

	// Animation
	public string m_PushPrepareAnimationTrigger = "Attack1";
	public string m_PushStartAnimationTrigger = "Attack3";
	public string m_PushEndAnimationTrigger = "AttackEnd3";

	protected override void OnStart()
	{
		base.OnStart();

		m_PushStarted = false;
		m_FirstInView = false;
		m_Pushing = false;

		m_PushStateTime = 0.0f;
		m_FirstInViewTime = 0.0f;

		m_BlockEdge.SetActive(false);
	}

	protected override void OnMove()
	{
		// Boss walk into the view.
		if (!m_FirstInView)
		{
			if (transform.position.x < m_InViewPosition)
			{
				m_FirstInView = true;
				m_FirstInViewTime = Time.time;
			}
		}


		// Start push from somewhere.
		if (complexState != ComplexState.eRepelEscape && m_State == State.eMove)
		{
			if (transform.position.x < m_PushStartPosition)
			{
				if (m_PushStarted == false && m_FirstInView)
				{
					if (Time.time - m_FirstInViewTime > m_FistInViewWaitTime)
					{
						m_BlockEdge.SetActive(true);
						m_PushStarted = true;
						// With m_PushFirstWaitTime 1 and m_PushWaitTime 0.5, a start at t = 10
						// stamps 11, so the first slide begins after t = 11.5.
						m_PushStateTime = Time.time + m_PushFirstWaitTime;

						animator.SetTrigger(m_PushPrepareAnimationTrigger);
					}
				}
			}
			else
			{
				if (m_Pushing)
				{
					// The end trigger is sent only when interrupted mid-slide, so an idle cancel
					// fires no animation.
					animator.SetTrigger(m_PushEndAnimationTrigger);
				}

				m_BlockEdge.SetActive(false);
				m_PushStarted = false;
				m_Pushing = false;
			}
		}
		else
		{
			if (m_Pushing)
			{
				animator.SetTrigger(m_PushEndAnimationTrigger);
			}

			m_BlockEdge.SetActive(false);
			m_PushStarted = false;
			m_Pushing = false;
		}

		if (IsRaging())
		{
			// The raging slide ignores the push timers and moves every tick at m_PushSpeed.
			fastbody.position += new Vector2(-m_PushSpeed * Time.deltaTime, 0);
		}
		else
		{
			// Push
			if (m_PushStarted)
			{
				if (m_Pushing)
				{
					if (Time.time - m_PushStateTime > m_PushDurationTime)
					{
						m_Pushing = false;
						m_PushStateTime = Time.time;
						animator.SetTrigger(m_PushEndAnimationTrigger);
					}
					else
					{
						fastbody.position += new Vector2(-m_PushSpeed * Time.deltaTime, 0);
					}
				}
				else
				{
					if (Time.time - m_PushStateTime > m_PushWaitTime)
					{
						m_Pushing = true;
						m_PushStateTime = Time.time;
						animator.ResetTrigger(m_PushEndAnimationTrigger);
						animator.SetTrigger(m_PushStartAnimationTrigger);
					}
				}

				// Held for the whole push phase, both waits and slides.
				m_RelativeSpeed = -GetLayerGlobalSpeed();
			}
		}

		base.OnMove();
	}

	protected override bool CanBePushed()
	{
		if (IsRaging())
		{
			// While raging only a pushing player can move it; otherwise it is pushable outside a
			// push phase or by a pushing player.
			return CharacterController2D.Instance.IsPushing();
		}

		return m_PushStarted == false || CharacterController2D.Instance.IsPushing();
	}

	protected override void OnBodyFragmented(BaseAttack attack)
	{
		Type attackType = attack.GetType();

		// prevent repel escape while hurt in Push pHase.
		if (attackType != typeof(DashAttack) &&
			attackType != typeof(MadAttack) &&
			attackType != typeof(ShadowAttack))
		{
			// Exact types, so subclasses of these three attacks still trigger the repel escape.
			base.DoRepelEscape();
		}
	}
}
