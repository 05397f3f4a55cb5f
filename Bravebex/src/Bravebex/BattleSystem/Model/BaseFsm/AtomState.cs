/*
 * Builds the boss AI on the generic state machine: idle, attack-target, be-attacked and duel
 * states for StateAIMO owners (cast to PKBossAIMO inside them), plus a host-character state type,
 * animator parameter tables for characters and mobs, and a move-to-position transition and state.
 * MonsterStateMachine wires idle and attack together through FinishResetTransition and
 * FinishAttackTransition. Both of them can drop into BeAttackedState through
 * GetAttackedTransition, and BeAttackedState returns to idle through OutofBattleTransition. The
 * states coordinate through the entity's huntingToTargetPosition, m_silenceTime and
 * m_lastBeAttackedTime fields. Several of them hold the boss by moving at the negated layer speed
 * with movement blend 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Model.AI;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
	/// <summary>
	/// Has no behaviour of its own; base Execute only polls whatever transitions are added to it.
	/// </summary>
	public class EmptyAtomState : FSMState<StateAIMO>
	{
		public EmptyAtomState(FiniteStateMachine<StateAIMO> sm) : base(sm)
		{
		}
	}

	public class MonsterAIState : FSMState<StateAIMO>
	{
		public MonsterAIState(FiniteStateMachine<StateAIMO> sm) : base(sm)
		{
		}

		/// <summary>
		/// Hides the base append with a priority-ordered insert. With priorities [5, 3], adding 4
		/// skips 5, stops at 3 and gives [5, 3, 4]. Adding 6 to [5, 3] gives [5, 6, 3]. An equal
		/// priority lands right after the first match: [A0, B0] plus C0 gives [A0, C0, B0].
		/// </summary>
		public void AddTransition(Transition<StateAIMO> trans)
		{
			if (mTransitions.Count == 0)
			{
				mTransitions.Add(trans);
			}
			else
			{
				for (int i = 0; i < mTransitions.Count; i++)
				{
					Transition<StateAIMO> t = mTransitions[i];
					// New transitions go after the first existing one with a lower or equal
					// priority. If none qualifies, the transition is appended at the end.
					if (trans.priority >= t.priority)
					{
						mTransitions.Insert(mTransitions.IndexOf(t) + 1, trans);
						return;
					}
				}
				mTransitions.Add(trans);
			}
		}

		public override void Execute(StateAIMO entity)
		{
			base.Execute (entity);
		}
	}

	public class HostAIState : FSMState<HostCharacter>
	{
		public HostAIState(FiniteStateMachine<HostCharacter> sm) : base(sm)
		{
		}

		/// <summary>
		/// Same priority insert as MonsterAIState.AddTransition, for states owned by the host
		/// character.
		/// </summary>
		public void AddTransition(Transition<HostCharacter> trans)
		{
			if (mTransitions.Count == 0)
			{
				mTransitions.Add(trans);
			}
			else
			{
				for (int i = 0; i < mTransitions.Count; i++)
				{
					Transition<HostCharacter> t = mTransitions[i];
					if (trans.priority >= t.priority)
					{
						mTransitions.Insert(mTransitions.IndexOf(t) + 1, trans);
						return;
					}
				}
				mTransitions.Add(trans);
			}
		}

        public override void Execute(HostCharacter entity)
        {
            base.Execute(entity);
        }
    }

	public class AttackTargetState : MonsterAIState
	{
		public AttackTargetState(FiniteStateMachine<StateAIMO> sm) : base(sm)
		{
		}
		/// <summary>
		/// True while the boss walks toward sweep range; Execute rechecks the range only while it
		/// is set.
		/// </summary>
		bool		isMovingNormalAttackPos = false;
		float 		fLastResetTime = 0f;

		/// <summary>
		/// Time and name of the last skill released, read by DoSweepAttack to throttle back-to-back
		/// sweeps.
		/// </summary>
		float		fPreSweepTime = 0.0f;
		string		preReleaseSkillName = string.Empty;

        public override void Enter(StateAIMO entity)
        {
            ATrace.LogWarning("Enter : AttackTargetState State.");
            PKBossAIMO boss = entity as PKBossAIMO;

            // With the host dead the boss holds still and returns before base.Enter, so on this
            // entry the transitions are not reset and start events do not fire.
            if (!HostCharacter.Instance.IsAlived())
            {
                float v = boss.GetLayerSpeed();
                boss.moveController.DoMove(-v);
                boss.animController.UpdateMovementBlendSpeed(0);
                return;
            }

            // While being hit, pushed back, repelled or stunned the boss starts nothing and also
            // skips base.Enter.
            if (boss.attackerRecorder.IsBeingAttcked() ||
                boss.moveController.GetMovingStatus() == Controller.MobsMoveController.MobsMove.MM_PUSHBACK ||
                boss.moveController.GetMovingStatus() == Controller.MobsMoveController.MobsMove.MM_REPEL ||
                boss.moveController.GetMovingStatus() == Controller.MobsMoveController.MobsMove.MM_STUN
                )
            {
                return;
            }

			// A special skill takes precedence unless the host is already doing a special attack;
			// a negative id means none was selected.
			int skillID = boss.SelectSpecialSkill(entity);
			if(skillID >= 0 && HostCharacter.Instance.IsDoingSpecialAttack() == false)
			{
				boss.DoSkill(skillID);
				preReleaseSkillName = "SpecialAttackMO";
			}
			else
			{
				SkillAttackMO.PositionSide side;
				SkillAttackMO skill = boss.m_AutoSweepAttackPrefab.GetComponent<SkillAttackMO>();
				// InRange is called on the component of m_AutoSweepAttackPrefab; out of range the
				// boss walks closer instead of attacking.
				if(skill.InRange(boss, out side))
				{
					DoSweepAttack(boss);
				}else
				{
					OnMoveClose(entity, boss);
				}
			}

            base.Enter(entity);

        }

		/// <summary>
		/// Starts a walk at speed 0.2 with movement blend 1 and sets huntingToTargetPosition, which
		/// blocks FinishAttackTransition and FinishResetTransition while it stays set.
		/// </summary>
		private void OnMoveClose(StateAIMO entity, PKBossAIMO boss)
		{
			// first Node, back move,
			isMovingNormalAttackPos = true;
			entity.huntingToTargetPosition = true;
			fLastResetTime = Time.time;
			float speed = 0.2f;
			boss.moveController.DoMove(speed);
			boss.animController.UpdateMovementBlendSpeed(1);
		}

		public override void Execute(StateAIMO entity)
		{
			// 判断状态，如果仍处于位移状态，则判断是否站好位置了没
			// 如果距离已经在可攻击范围内，并且超过了若干时间，则直接站好位置
			if(isMovingNormalAttackPos && Time.time - fLastResetTime > 0.6f)
			{
				// Runs at most once per 0.6 s of walking: in range the walk ends and a sweep
				// starts, otherwise OnMoveClose restarts the timer and keeps walking.
				PKBossAIMO boss = entity as PKBossAIMO;
				SkillAttackMO.PositionSide side;
				SkillAttackMO skill = boss.m_AutoSweepAttackPrefab.GetComponent<SkillAttackMO>();
				if(skill.InRange(boss, out side))
				{
					isMovingNormalAttackPos = false;
					entity.huntingToTargetPosition = false;
					HoldPosition(boss);
					DoSweepAttack(boss);
				}else
					OnMoveClose(entity, boss);
			}
			base.Execute (entity);
		}

		void HoldPosition(PKBossAIMO boss)
		{
			// Moving at the negated layer speed with blend 0 is the same hold used by the idle
			// state, the duel state and the host-dead case.
			float move = -boss.GetLayerSpeed();
			boss.moveController.DoMove(move);
			boss.animController.UpdateMovementBlendSpeed(0);
		}

        public override void Exit(StateAIMO entity)
        {
			// Only a boss that is still walking is stopped, but both flags are cleared either way
			// so the finish and reset transitions are not blocked afterwards.
			if(isMovingNormalAttackPos)
				HoldPosition(entity as PKBossAIMO);
            entity.huntingToTargetPosition = false;
            isMovingNormalAttackPos = false;
            base.Exit(entity);
        }

		void DoSweepAttack(PKBossAIMO boss)
		{
            // A sweep within 2.3 s of the previous one is skipped 75 times in 100, since
            // Random.Range(0, 100) yields 0 to 99. A skip sets m_silenceTime to 0.5, and
            // FinishResetTransition waits while that is above zero.
            if (preReleaseSkillName.Equals("AutoSweepAttackMO") && Time.time - fPreSweepTime < 2.3f)
			{
				if(Random.Range(0, 100) < 75)
				{
					boss.m_silenceTime = 0.5f;
					return;
				}
			}

			boss.DoNormalAttack();
			// Recorded only when a sweep actually fires, so a skipped sweep does not extend the
			// 2.3 s window.
			preReleaseSkillName = "AutoSweepAttackMO";
			fPreSweepTime = Time.time;
		}
    }

    public class BeAttackedState : MonsterAIState
    {
        public BeAttackedState(FiniteStateMachine<StateAIMO> sm) : base(sm)
        {
        }
        public override void Enter(StateAIMO entity)
        {
            base.Enter(entity);
            // Cleared so the finish and reset transitions are not held back by a walk interrupted
            // by the hit.
            entity.huntingToTargetPosition = false;
            ATrace.LogWarning("Enter : Be Attacked State.");
        }
        public override void Execute(StateAIMO entity)
        {
            base.Execute(entity);
        }
        public override void Exit(StateAIMO entity)
        {
            PKBossAIMO boss = entity as PKBossAIMO;
            Controller.MobsAnimationController mobsAnim = boss.animController as Controller.MobsAnimationController;
            mobsAnim.ResetTrigger();  // 离开被攻击状态要清除所有动画参数 

            // FinishResetTransition waits 0.5 s after this timestamp before letting idle move back
            // to attacking.
            entity.m_lastBeAttackedTime = Time.time;
            base.Exit(entity);
        }
    }


	// Parameters struct
	public class Parameters
	{
		/// <summary>
		/// Only the value field matching type is set by the constructors; the others keep their
		/// defaults.
		/// </summary>
		public ParametersType type;
		public string name;
		public bool boolValue;
		public float floatValue;
		public int intValue;

		/// <summary>
		/// The overload picks the type: no value makes a trigger, and the literal chooses the rest,
		/// so ("AttackEnd", 0) is an integer and ("Speed", 1.0f) a float.
		/// </summary>
		public Parameters(string name)
		{
			this.type = ParametersType.PT_Trigger;
			this.name = name;
		}

		public Parameters(string name, bool v)
		{
			this.type = ParametersType.PT_Bool;
			this.name = name;
			boolValue = v;
		}

		public Parameters(string name, float v)
		{
			this.type = ParametersType.PT_Float;
			floatValue = v;
			this.name = name;
		}

		public Parameters(string name, int v)
		{
			this.type = ParametersType.PT_Integer;
			this.name = name;
			intValue = v;
		}
	}


	// condition
	public class CharacterCondition
	{
		public Dictionary<string, Parameters> parameters = new Dictionary<string, Parameters>();
		public SkillCasterMO owner;

		public CharacterCondition(SkillCasterMO owner)
		{
			this.owner = owner;
			// Virtual call from the constructor: a subclass override runs before the subclass
			// constructor body, so it may only use what is set up here.
			InitCharacterConditions();
		}
		
		protected virtual void InitCharacterConditions()
		{
			Add(new Parameters("Grounded"));
			Add(new Parameters("Speed", 1.0f));
			Add(new Parameters("DoubleJump"));
			Add(new Parameters("SweepAttack"));
			Add(new Parameters("DashAttack"));
			Add(new Parameters("BreakAttack"));
			Add(new Parameters("Jump"));
			Add(new Parameters("Dead"));
			Add(new Parameters("Respawn"));
			Add(new Parameters("AttackEnd", 0));
			Add(new Parameters("Entrance", false));
			Add(new Parameters("JetAttack"));
			Add(new Parameters("ShockAttack"));
			Add(new Parameters("CrashAttack"));
			Add(new Parameters("Separate", 0));
			Add(new Parameters("ParryAttack"));
			Add(new Parameters("DuelAttack"));
			Add(new Parameters("DuelAttackEnd"));
			Add(new Parameters("BreakDuel"));
        }
		
		/// <summary>
		/// The first registration wins; a duplicate name is ignored and returns false.
		/// </summary>
		protected bool Add(Parameters p)
		{
			if (parameters.ContainsKey(p.name) == false)
			{
				parameters[p.name] = p;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns null for an unknown name, so callers must check before reading a value.
		/// </summary>
		public Parameters Get(string name)
		{
			if (parameters.ContainsKey(name))
				return parameters[name];
			return null;
		}
	}


	public class MobsCondition : CharacterCondition
	{
		public MobsCondition(SkillCasterMO owner) : base(owner)
		{
		}
		
		/// <summary>
		/// Does not call the base version, so a mob gets only this list; here "Speed" starts at 0
		/// and "Separate" is a trigger rather than an integer.
		/// </summary>
		protected override void InitCharacterConditions()
		{
			Add(new Parameters("Attack1"));
			Add(new Parameters("GetAttack"));
			Add(new Parameters("Speed", 0f));
			Add(new Parameters("GetPushed", false));
			Add(new Parameters("GetAttackType", 0));
			Add(new Parameters("GetDashed", false));
			Add(new Parameters("Attack2"));
			Add(new Parameters("Attack3"));
			Add(new Parameters("AttackEnd3"));
			Add(new Parameters("AttackEnd2"));
			Add(new Parameters("GetStunned", false));
			Add(new Parameters("Attack4"));
			Add(new Parameters("Die"));
			Add(new Parameters("CrashEnd"));
			Add(new Parameters("CrashBegin"));
			Add(new Parameters("Respawn"));
			Add(new Parameters("Separate"));
			Add(new Parameters("CrashAttack"));
			Add(new Parameters("DuelAttack"));
			Add(new Parameters("EndDuelAttack"));
			Add(new Parameters("CrashPoke"));
		}
    }

    public class DuelAttackedState : MonsterAIState
    {
        public DuelAttackedState(FiniteStateMachine<StateAIMO> sm) : base(sm)
        {
        }
		enum Steps
		{
			ParryBack,
			MoveTarget,
			Separate,
		}

        Steps curSteps = Steps.ParryBack;
		/// <summary>
		/// Cached in Enter because StopNow and the step helpers take no entity parameter.
		/// </summary>
		StateAIMO entity;

        float fStartTime = 0.0f;
        /// <summary>
        /// Holds the boss for 0.5 s after Enter, then switches to MoveTarget, clears the host's
        /// protect timer, starts the duel skill and walks forward. Execute calls this only during
        /// ParryBack, so the switch happens once per entry.
        /// </summary>
        void DoIdle(float time)
        {
            if (time - fStartTime > 0.5f)
            {
                curSteps = Steps.MoveTarget;
				HostCharacter.Instance.skillStateController.SetProtecteTimer(0);
				
				PKBossAIMO boss = entity as PKBossAIMO;
				boss.DoDuelSkill();
				DoMoveToTargetPosition();
            }
            else
            {
                PKBossAIMO boss = entity as PKBossAIMO;
                float mv = -boss.GetLayerSpeed();
                boss.moveController.DoMove(mv);
                boss.animController.UpdateMovementBlendSpeed(0);
                
            }
        }

        void DoMoveToTargetPosition()
        {
			PKBossAIMO boss = entity as PKBossAIMO;
			float speed = 0.1f;
			if(boss.moveController != null)
			{
				boss.moveController.DoMove(speed);
				boss.animController.UpdateMovementBlendSpeed(1);
			}
        }

        public override void Enter(StateAIMO entity)
        {
            base.Enter(entity);
			this.entity = entity;
            
            ATrace.LogWarning("Enter :Duel Attacked State");
            fStartTime = Time.time;
            curSteps = Steps.ParryBack;
        }

        public override void Execute(StateAIMO entity)
        {
			// Base Execute is not called, so no transitions are polled; the state ends through
			// StopNow or another FinishChangeState call, and MoveTarget and Separate do nothing
			// per frame.
			switch(curSteps)
			{
			case Steps.ParryBack:
				DoIdle(Time.time);
				break;

			case Steps.MoveTarget:
				break;
			}
        }

        public override void Exit(StateAIMO entity)
        {
            PKBossAIMO boss = entity as PKBossAIMO;
            Controller.MobsAnimationController mobsAnim = boss.animController as Controller.MobsAnimationController;
            mobsAnim.ResetTrigger();  // 离开被攻击状态要清除所有动画参数 

            base.Exit(entity);
        }

		public void StopNow()
		{
			ATrace.LogWarning("DuelAttackdState: StopNow()");
            curSteps = Steps.Separate;
			PKBossAIMO boss = entity as PKBossAIMO;
			float speed = -boss.GetLayerSpeed();
			boss.moveController.DoMove(speed);
			boss.animController.UpdateMovementBlendSpeed(0);
			
			// Switches straight to idle without a transition; this state has none, so its Exit
			// fires no finish events.
			FSMState<StateAIMO> state = mStateMachine.GetState("IdleState");
			mStateMachine.FinishChangeState(state);
		}
    }

    public class AIIdleState : MonsterAIState
    {
        public AIIdleState(FiniteStateMachine<StateAIMO> sm) : base(sm)
        {
        }
        public override void Enter(StateAIMO entity)
        {
            ATrace.LogWarning("Enter : AIIdleState State.");
			PKBossAIMO boss = entity as PKBossAIMO;
            float speed = -boss.GetLayerSpeed();
			if(boss.moveController != null)
			{
				boss.moveController.DoMove(speed);
				boss.animController.UpdateMovementBlendSpeed(0);
			}
			base.Enter(entity);
        }

		public override void Execute(StateAIMO entity)
		{
			base.Execute (entity);
		}

        public override void Exit(StateAIMO entity)
        {
            base.Exit(entity);
        }
    }

	public class MonsterStateMachine : FiniteStateMachine<StateAIMO>
	{
		/// <summary>
		/// Off by default: until it is set, Update runs neither the global nor the current state.
		/// </summary>
		public bool m_Enable = false;

		public MonsterStateMachine(StateAIMO owner) : base(owner)
		{
			AttackTargetState attackTarget = new AttackTargetState(this);
			AIIdleState	idleState = new AIIdleState(this);
			BeAttackedState beAttacked = new BeAttackedState(this);
            DuelAttackedState duelAttackedState = new DuelAttackedState(this);


            // initial state managing
            attackTarget.AddTransition(new FinishAttackTransition(idleState));
			// Every transition here has priority 0, so the insert keeps them in the order added.
			// Attack checks FinishAttack before GetAttacked, and idle checks FinishReset before
			// GetAttacked. DuelAttackedState gets no transitions in or out.
			idleState.AddTransition(new FinishResetTransition(attackTarget));
			idleState.AddTransition(new GetAttackedTransition(beAttacked));
            beAttacked.AddTransition(new OutofBattleTransition(idleState));
            attackTarget.AddTransition(new GetAttackedTransition(beAttacked));

            // No initial state is chosen, so CurrentState stays null and Update does nothing until
            // a state is set through FinishChangeState.
            AddState("IdleState", idleState);
			AddState("AttackTargetState", attackTarget);
            AddState("BeAttackedState", beAttacked);
            AddState("DuelAttackedState", duelAttackedState);

		}

		
		public override void Update ()
		{
			if(m_Enable == false)
				return;
			base.Update ();
		}
	}

    public class MoveToRightPosition : Transition<StateAIMO>
    {
        public float m_fResetTime = 1.0f;
        public MoveToRightPosition(FSMState<StateAIMO> DestState) : base(DestState, true)
        {

        }

        public override void Action(StateAIMO entity)
        {
            Vector3 v = entity.transform.position;
            PKBossAIVO vo = entity.skillValueObject as PKBossAIVO;
            float fz = vo.m_TargetPos.x;
            // Finishes once within 0.1 of m_TargetPos.x; the flag then stays set until Reset runs
            // on the next Enter.
            if (Mathf.Abs(v.x - fz) < 0.1f)
            {
                mFinished = true;
            }
        }

        public override bool Finished(StateAIMO entity)
        {
            return mFinished;
        }
    }

    public class MoveToState : MonsterAIState
    {
        protected PKBossAIMO boss;
        protected PKBossAIVO bossData;
        protected float moveSpeed;
        protected float backSpeed = 0.5f;
        public MoveToState(FiniteStateMachine<StateAIMO> sm) : base(sm)
        {
        }

        public override void Enter(StateAIMO entity)
        {
            bossData = entity.skillValueObject as PKBossAIVO;
            boss = entity as PKBossAIMO;
            // The target speed is backwards: the layer's global speed plus backSpeed 0.5, negated.
            moveSpeed = -(boss.GetLayerGlobalSpeed() + backSpeed);
            base.Enter(entity);
        }

        public override void Execute(StateAIMO entity)
        {
            // Moves 20% of the way from the current speed to the target on each call. If
            // GetMoveSpeed returns the speed set last frame, going from 0 toward -2.5 gives -0.5,
            // then -0.9, closing in on -2.5.
            float ft = Mathf.Lerp(boss.GetMoveSpeed(), moveSpeed, 0.2f);
            boss.moveController.DoMove(ft);
            base.Execute(entity);
        }

        public override void Exit(StateAIMO entity)
        {
            PKBossAIMO boss = entity as PKBossAIMO;
            boss.moveController.DoIdle();
            base.Exit(entity);
        }

    }

}
