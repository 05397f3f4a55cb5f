/*
 * Runs a boss-style special-attack cycle on top of SimpleAI. ComplexState drives it, and
 * OnMoveState dispatches on it each tick. NormalMoveState picks a special skill whose
 * life-percentage band covers the current life, AdjustResetState waits m_AdjustRestTime and then
 * launches it, and OnAttack spawns the pooled attack object on the animation event.
 * OnSpecialAttackComplete, DoRepelEscape and OnAttackEnd leave the attack again and share lastTime
 * as the timer start. OnGetAttack also counts hits for a knock-back repel escape, drains an energy
 * gauge that stuns at zero and fires life-threshold drops. OnAwake must run before OnStart,
 * because OnStart rebuilds each skill list from the snapshot OnAwake takes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class SpecialAI : SimpleAI
{
	[Serializable]
	public class SpecialSkillCastOrder
	{
		/// <summary>
		/// Candidate prefabs for this band. An entry without a SpecialAttack component, or out of
		/// range at selection time, is skipped by SelectSpecialAttack.
		/// </summary>
		public List<GameObject> SpecialSkills;
		public bool IsRandom = true;
		/// <summary>
		/// Inclusive band in percent (0 to 100), compared with 100 * LifeCur / LifeMax; when bands
		/// overlap, the earlier entry in m_SpecialSkills wins.
		/// </summary>
		public Vector2 LifePercentageRange = new Vector2(0.0f, 100.0f);
	}

	// m_SpecialSkills -- List the sequence.
	public List<SpecialSkillCastOrder> m_SpecialSkills;

	// m_CanTriggerBreakAttack -- Enable the special attack by break
	public bool m_CanTriggerBreakAttack = false;

	// m_CanKeepSpecialAttack -- Keep special attacks while the player untouchable.
	public bool m_CanKeepSpecialAttack = false;

	// m_CanRepelEscapeByAttack -- Repel move while player attacking
	public bool m_CanRepelEscapeByAttack = true;

	// m_CanRepelEscapeByDash -- Repel move while player dash finish
	public bool m_CanRepelEscapeByDash = true;

	// m_CanRepelEscapeByBreak -- Repel move while player break finish
	public bool m_CanRepelEscapeByBreak = true;

	// m_CanRepelEscapeByMad -- Repel move while player Mad finished
	public bool m_CanRepelEscapeByMad = true;

	// m_CanRepelEscapeByShadow -- Repel move while player Shadow finished.
	public bool m_CanRepelEscapeByShadow = true;

	// m_RepelAttacks -- Combo times to repel off.
	public int m_RepelAttacks = 3;

	// m_RepelSpeed -- Repel speed towards lef/right.
	public Vector2 m_RepelSpeed = new Vector2(10.0f, 0.0f);

	// m_AdjustRestTime -- Battle pause time for sense. Duration for other operation.
	public float m_AdjustRestTime = 1.0f;

	// HitDropData -- Drop config.
	[Serializable]
	public class HitDropData
	{
		/// <summary>
		/// When true the entry drops once, the first successful hit at which LifeCur / LifeMax is
		/// at or below LifePercent, and is then removed; when false it drops on every successful
		/// hit.
		/// </summary>
		public bool DropAtLifePercent;
		/// <summary>
		/// Compared with a 0 to 1 life ratio, e.g. 0.5 for half life, not with a percent as
		/// LifePercentageRange is.
		/// </summary>
		public float LifePercent;
		public List<BaseAI.DropData> DropProps;
	};

	// m_HitDropData - Boss Battle drop configuration.
	public List<HitDropData> m_HitDropData;

	// m_StunTime - Boss Energy stun time.
	public float m_StunTime;

	// m_HitDropDataForceFactor -- Scale the dropout speed.
	public float m_HitDropDataForceFactor = 0.8f;


	// states
	protected enum ComplexState
	{
		eNormalMove		= 0,		// normal move in AI
		eAdjustRest		= 1,		// prepare to attack. players gain the opportunity to counter-attack.
		eSpecialAttack	= 2,		// Special skill.
		eNormalAttack	= 3,		// Normal attack for player scalping.
		eRepelEscape	= 4,		// like Goku. repel move played when the player finish some kind of combo.
	};

	// AI flags
	protected ComplexState complexState;

	// Special attack.
	private GameObject attackObject = null;
	/// <summary>
	/// Hits from attacks with m_CanCounRepelTimes; reset on each launch, repel escape and
	/// ShockAttack end.
	/// </summary>
	private int m_ByAttackTimes = 0;
	/// <summary>
	/// Start time shared by the adjust-rest wait and the repel-escape wait, so whichever state is
	/// entered last owns it.
	/// </summary>
	private float lastTime = 0.0f;
	private SpecialAttack specialAttack;
	/// <summary>
	/// Per-order copies of the GameObject lists, taken in OnAwake and restored into m_SpecialSkills
	/// on every OnStart.
	/// </summary>
	private List<SpecialAI.SpecialSkillCastOrder> m_InitialSpecialSkills;
	/// <summary>
	/// Zero means no slow motion is running; OnSlowMotion sets it and ResetAttackObject stops and
	/// clears it.
	/// </summary>
	private int m_SlowMotionID = 0;

	// Drop related.
	private List<HitDropData> m_HitDropDataInternal = new List<HitDropData>();

	// Special skill order
	private int m_CurentSpecialAttackSeq = 0;
	/// <summary>
	/// Index of the band matched last; -1 after OnStart so the first match also resets
	/// m_CurentSpecialAttackSeq.
	/// </summary>
	private int m_CurentSpecialAttackOrder = 0;
	/// <summary>
	/// Rebuilt on every SelectSpecialAttack call instead of being allocated anew.
	/// </summary>
	private List<SpecialAttack> specialAttacksList = new List<SpecialAttack>();

	// Energy stun
	private bool m_EnergyStunning = false;
	/// <summary>
	/// Gauge from 0 to 100, lowered only by SweepAttack hits while not already energy-stunned.
	/// </summary>
	private float m_Energy;
	private float m_EnergyStunStartTime = 0.0f;

	// QuasiRandom
	QuasiRandom m_QuasiRandom = new QuasiRandom();

	protected override void OnAwake()
	{
		// The list constructor copies references to the same order objects, so each slot is
		// replaced by a new instance with its own list; otherwise OnStart's Clear would empty the
		// snapshot too. The copies carry only SpecialSkills, the only field read from them.
		m_InitialSpecialSkills = new List<SpecialSkillCastOrder>(m_SpecialSkills);

		for (int index = 0; index < m_SpecialSkills.Count; ++index)
		{
			m_InitialSpecialSkills[index] = new SpecialSkillCastOrder();
			m_InitialSpecialSkills[index].SpecialSkills = new List<GameObject>(m_SpecialSkills[index].SpecialSkills);
		}

		base.OnAwake();
	}

	protected override void OnStart()
	{
		attackObject = null;
		specialAttack = null;
		m_ByAttackTimes = 0;
		m_SlowMotionID = 0;
		// -1 matches no band index, so the first selection starts its sequence at zero.
		m_CurentSpecialAttackOrder = -1;
		m_CurentSpecialAttackSeq = 0;

		m_Energy = 100;
		m_EnergyStunStartTime = 0;
		m_EnergyStunning = false;

		m_HitDropDataInternal.Clear();
		// Works on a copy so entries removed by HitDropTest return on the next OnStart;
		// m_HitDropData must not be null here.
		m_HitDropDataInternal.AddRange(m_HitDropData);

		complexState = ComplexState.eNormalMove;

		for (int index = 0; index < m_SpecialSkills.Count; ++index)
		{
			m_SpecialSkills[index].SpecialSkills.Clear();
			m_SpecialSkills[index].SpecialSkills.AddRange(m_InitialSpecialSkills[index].SpecialSkills);
		}

		base.OnStart();
	}

	protected override void OnMoveState()
	{
		// Rest, special-attack and repel states set m_RelativeSpeed against GetLayerGlobalSpeed
		// every tick; eNormalAttack has no handler and stays until something else changes
		// complexState.
		switch (complexState)
		{
			case ComplexState.eNormalMove:
				NormalMoveState();
				break;
			case ComplexState.eAdjustRest:
				AdjustResetState();
				m_RelativeSpeed = -GetLayerGlobalSpeed();
				break;
			case ComplexState.eSpecialAttack:
				SpecialAttackState();
				m_RelativeSpeed = -GetLayerGlobalSpeed();
				break;
			case ComplexState.eNormalAttack:
				break;
			case ComplexState.eRepelEscape:
				RepelEscapeState();
				m_RelativeSpeed = -GetLayerGlobalSpeed();
				break;
		}

		// Reset stun energy
		if (m_EnergyStunning && Time.time - m_EnergyStunStartTime > m_StunTime)
		{
			// The comparison is strict: with m_StunTime 2 and a stun at 10.0, energy refills on
			// the first tick after 12.0, and until then SweepAttack hits drain nothing.
			m_Energy = 100;
			m_EnergyStunning = false;
		}

		base.OnMoveState();
	}

	protected override void OnOutOfWorld()
	{
		ResetAttackObject();
		base.OnOutOfWorld();
	}

	public override bool CanBeBreakAttack()
	{
		// The player's break window allows a break on its own; otherwise the flag must be set and
		// the AI must be in its special attack or already being break-attacked.
		if (CharacterController2D.Instance.IsAttackBreakWindow())
		{
			return true;
		}

		if (m_CanTriggerBreakAttack)
		{
			return complexState == ComplexState.eSpecialAttack || IsBeBreakAttacking();
		}

		return false;
	}

	protected override bool CanPlayCountDownSpeech()
	{
		if (complexState == ComplexState.eRepelEscape ||
			complexState == ComplexState.eSpecialAttack)
		{
			return false;
		}

		return base.CanPlayCountDownSpeech();
	}

	/// <summary>
	/// Reached from OnAttack when no skill is prepared and from interrupting hits. Sets lastTime,
	/// plays the end trigger only from eSpecialAttack, then picks the next state from
	/// m_CanKeepSpecialAttack. Passing despawned true drops the reference so ResetAttackObject does
	/// not despawn the object a second time.
	/// </summary>
	public void OnSpecialAttackComplete(bool despawned = false)
	{
		lastTime = Time.time;
		// specialAttack is non-null here, because eSpecialAttack is entered only in
		// AdjustResetState after a skill has been chosen.
		if (complexState == ComplexState.eSpecialAttack && !string.IsNullOrEmpty(specialAttack.m_AnimationEndTrigger))
		{
			animator.SetTrigger(specialAttack.m_AnimationEndTrigger);
		}

		if (despawned)
		{
			attackObject = null;
		}

		if (m_CanKeepSpecialAttack)
		{
			complexState = ComplexState.eNormalMove;
		}
		else
		{
			complexState = ComplexState.eNormalAttack;
		}

		ResetAttackObject();
	}

	private void NormalMoveState()
	{
		// Tried every tick in normal move; a null result keeps the state unchanged.
		SpecialAttack attack = SelectSpecialAttack();
		if (attack)
		{
			specialAttack = attack;
			lastTime = Time.time;
			complexState = ComplexState.eAdjustRest;
			m_RelativeSpeed = -GetLayerGlobalSpeed();
		}
	}

	private void AdjustResetState()
	{
		// With m_AdjustRestTime 1.0 and a skill chosen at t = 5.0, the launch check runs on the
		// first tick at or after 6.0. The skill is abandoned if a non-flying AI is airborne or the
		// skill has gone out of range.
		if (Time.time - lastTime >= m_AdjustRestTime)
		{
			ResetAttackObject();

			lastTime = Time.time;
			m_ByAttackTimes = 0;

			if ((m_FlyMode == FlyMode.eNone && m_Grounded == false) ||
				specialAttack.InRange(this) == false)
			{
				complexState = ComplexState.eNormalMove;
			}
			else
			{
				// -1 tells OnAttack that the next attack event spawns the special attack rather
				// than running a base skill.
				m_CurrentSkillID = -1;
				complexState = ComplexState.eSpecialAttack;

				if (!string.IsNullOrEmpty(specialAttack.m_AnimationEndTrigger))
				{
					// Clears any end trigger still pending from an earlier cast, so it cannot end
					// the new animation at once.
					animator.ResetTrigger(specialAttack.m_AnimationEndTrigger);
				}

				if (!string.IsNullOrEmpty(specialAttack.m_AnimationTrigger))
				{
					animator.SetTrigger(specialAttack.m_AnimationTrigger);
				}

				m_CoolDownTable.Trigger(0);

				if (specialAttack.m_TriggerImmediately)
				{
					// Spawns without waiting for an animation event, which is why a null event is
					// passed.
					OnAttack(null);
				}
			}
		}
	}

	private void SpecialAttackState()
	{
		// Do nothing.
	}

	private void RepelEscapeState()
	{
		// lastTime was set by DoRepelEscape or OnAttackEnd, so the repel pause lasts
		// m_AdjustRestTime seconds.
		if (Time.time - lastTime >= m_AdjustRestTime)
		{
			complexState = ComplexState.eNormalMove;
		}
	}

	public override void OnAttack(AnimationEvent e)
	{
		// A skill ID of -1 means the special path: in eSpecialAttack the prefab is spawned at this
		// transform, and in any other state the event ends the special attack instead.
		if (m_CurrentSkillID == -1)
		{
			if (complexState == ComplexState.eSpecialAttack)
			{
				// skill is prepared, attack spawn the attck object.
				attackObject = PoolSpawner.Spawn(specialAttack.gameObject, transform.position, transform.rotation, null);
				// The prefab needs a BaseAttack on itself or a child so the spawned attack can
				// credit this caster.
				attackObject.GetComponentInChildren<BaseAttack>().m_Caster = this;
			}
			else
			{
				OnSpecialAttackComplete();
			}
		}
		else
		{
			base.OnAttack(e);
		}
	}

	public override DamageResult OnGetAttack(BaseAttack attack)
	{
		// The follow-up steps run only when the base reports damage: interrupt, then the repel
		// checks, then energy, then drops.
		DamageResult result = base.OnGetAttack(attack);
		if (result)
		{
			// prepare state get hurt, interupt attack
			if (attack.m_CanInteruptSpecialAttack)
			{
				OnSpecialAttackComplete();
			}

			// Repel escape condition.
			if (attack.m_CanCounRepelTimes)
			{
				m_ByAttackTimes++;
				// With m_RepelAttacks 3, the third counted hit repels unless raging, already
				// repelling or resting; a blocked hit keeps counting.
				if (!IsRaging() &&
					m_CanRepelEscapeByAttack &&
					m_ByAttackTimes >= m_RepelAttacks &&
					complexState != ComplexState.eRepelEscape &&
					complexState != ComplexState.eAdjustRest)
				{
					DoRepelEscape();
				}
			}

			// The type checks are exact, so subclasses of these attacks do not match; && binds
			// tighter than ||, so each flag pairs only with its own type check.
			if (!IsRaging() && (
				m_CanRepelEscapeByDash && attack.GetType() == typeof(DashAttack) && ((DashAttack)attack).IsLastAttack() ||
				m_CanRepelEscapeByMad && attack.GetType() == typeof(MadAttack) && ((MadAttack)attack).IsLastCombo() ||
				m_CanRepelEscapeByShadow && attack.GetType() == typeof(ShadowAttack) && ((ShadowAttack)attack).IsLastCombo()))
			{
				DoRepelEscape();
			}

			// Energy
			if ((m_EnergyStunning == false) && (attack is SweepAttack))
			{
				// From 100 with m_HitEnergy 40: 60, then 20, then -20 clamped to 0, which starts
				// the stun.
				m_Energy -= ((SweepAttack)attack).m_HitEnergy;
				m_Energy = Mathf.Clamp(m_Energy, 0, 100);
				if (m_Energy == 0)
				{
					Stun(m_StunTime);
					m_EnergyStunning = true;
					m_EnergyStunStartTime = Time.time;
				}
			}

			// Drop In Battle.
			HitDropTest();
		}

		return result;
	}

	public override void OnAttackEnd(BaseAttack attack)
	{
		base.OnAttackEnd(attack);

		// Exact type match; enters the repel state without the push-back state or velocity that
		// DoRepelEscape applies.
		if (attack.GetType() == typeof(ShockAttack))
		{
			m_ByAttackTimes = 0;

			complexState = ComplexState.eRepelEscape;
			lastTime = Time.time;

			ResetAttackObject();
		}
	}

	public override void OnComboAttackEnd(BaseAttack attack)
	{
		base.OnComboAttackEnd(attack);

		// Only the last combo of a BreakAttack graded exactly at m_PerfectComboCount triggers the
		// repel.
		if (!IsRaging() && m_CanRepelEscapeByBreak && attack.GetType() == typeof(BreakAttack))
		{
			BreakAttack breakAttack = (BreakAttack)attack;
			if (breakAttack.IsLastCombo() && breakAttack.GetGradeComboCount() == breakAttack.m_PerfectComboCount)
			{
				DoRepelEscape();
			}
		}
	}

	protected virtual void DoRepelEscape()
	{
		// An existing stun is kept instead of being replaced by push-back. m_RepelSpeed is applied
		// as given, e.g. (10, 0) moves toward +x whatever the facing.
		if (m_State != State.eGetStunned)
		{
			m_State = State.eGetPushingBack;
		}

		fastbody.velocity = m_RepelSpeed;

		m_ByAttackTimes = 0;
		complexState = ComplexState.eRepelEscape;
		lastTime = Time.time;
		ResetAttackObject();
	}

	public override void OnSlowMotion(AnimationEvent e)
	{
		// special attack window must got a time scale callback.
		if (attackObject != null)
		{
			// Duration and scale come from the live spawned instance; the returned ID is stopped
			// in ResetAttackObject.
			SpecialAttack attack = attackObject.GetComponent<SpecialAttack>();
			m_SlowMotionID = SceneManager.Instance.StartSlowMotion(attack.m_SlowMotionDuration, attack.m_SlowMotionScale, false);
		}

		base.OnSlowMotion(e);
	}

	private void HitDropTest()
	{
		// Uses the 0 to 1 ratio. After RemoveAt the next entry shifts into the same index, so
		// index is not advanced; e.g. with two threshold entries both met, both drop on the same
		// hit.
		float percent = m_BattleData.LifeCur / m_BattleData.LifeMax;
		int index = 0;
		while (index < m_HitDropDataInternal.Count)
		{
			if (m_HitDropDataInternal[index].DropAtLifePercent)
			{
				if (percent <= m_HitDropDataInternal[index].LifePercent)
				{
					DropProps(m_HitDropDataInternal[index].DropProps, new Vector2(m_HitDropDataForceFactor, m_HitDropDataForceFactor));
					m_HitDropDataInternal.RemoveAt(index);
				}
				else
				{
					index++;
				}
			}
			else
			{
				DropProps(m_HitDropDataInternal[index].DropProps, new Vector2(m_HitDropDataForceFactor, m_HitDropDataForceFactor));
				index++;
			}
		}
	}

	private void ResetAttackObject()
	{
		// Called on every exit from an attack. It despawns the pooled object, stops any running
		// slow motion and ends the break trigger, so repeated calls do no harm.
		if (null != attackObject)
		{
			PoolSpawner.DeSpawn(attackObject);
			attackObject = null;
		}

		if (m_SlowMotionID > 0)
		{
			SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
			m_SlowMotionID = 0;
		}

		OnOutBreakTrigger();
	}

	protected virtual SpecialAttack SelectSpecialAttack()
	{
		// Once the countdown has completed, no further special skill is chosen.
		if (m_CountDownCompleted)
		{
			return null;
		}

		// Only the first band containing this percent is used; later bands are never checked, even
		// when the first has no skill in range.
		float percent = 100 * m_BattleData.LifeCur / m_BattleData.LifeMax;
		for (int index = 0; index < m_SpecialSkills.Count; index++)
		{
			SpecialSkillCastOrder specialOrder = m_SpecialSkills[index];
			if (specialOrder.LifePercentageRange.x <= percent && percent <= specialOrder.LifePercentageRange.y)
			{
				if (index != m_CurentSpecialAttackOrder)
				{
					m_CurentSpecialAttackSeq = 0;
					m_CurentSpecialAttackOrder = index;
				}

				// Select special attack in the range.
				specialAttacksList.Clear();
				for (int seq = 0; seq < specialOrder.SpecialSkills.Count; seq++)
				{
					SpecialAttack attack = specialOrder.SpecialSkills[seq].GetComponent<SpecialAttack>();
					if (attack != null && attack.InRange(this))
					{
						specialAttacksList.Add(attack);
					}
				}

				// either random or by sequence.
				if (specialOrder.IsRandom)
				{
					return RandomSepcialAttack(specialAttacksList);
				}
				else
				{
					return SequenceSepcialAttack(specialAttacksList);
				}
			}
		}

		return null;
	}

	private SpecialAttack RandomSepcialAttack(List<SpecialAttack> skills)
	{
		if (skills.Count > 0)
		{
			int index = m_QuasiRandom.Range(0, skills.Count);
			return skills[index];
		}

		return null;
	}

	/// <summary>
	/// The index wraps over only the skills in range now. With 3 candidates and sequence 4 it picks
	/// index 1 and the sequence becomes 5; if one candidate drops out, 5 % 2 picks index 1 again.
	/// </summary>
	private SpecialAttack SequenceSepcialAttack(List<SpecialAttack> skills)
	{
		if (skills.Count > 0)
		{
			int index = m_CurentSpecialAttackSeq % skills.Count;
			m_CurentSpecialAttackSeq++;

			return skills[index];
		}

		return null;
	}

	/// <summary>
	/// A value from 0 to 100, reset to 100 in OnStart and after each energy stun ends.
	/// </summary>
	public float GetEnergy()
	{
		return m_Energy;
	}
}
