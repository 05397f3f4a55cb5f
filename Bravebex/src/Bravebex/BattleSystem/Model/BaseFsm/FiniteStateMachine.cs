/*
 * Provides a generic state machine in which each state owns an ordered list of transitions polled
 * on every update. FiniteStateMachine.Update runs the global state, then the current one.
 * FSMState.Execute calls Action and then Finished on each transition in list order, and hands the
 * first finished one's destination to FinishChangeState, which exits the old state and enters the
 * new one. Enter resets every outgoing transition and fires the state's start events, and Exit
 * fires the finish events of the transition that completed. States are registered by name, and
 * ChangeState only forces an existing transition instead of switching directly.
 */
using System;
using System.Collections.Generic;
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;


namespace Bravebex.BattleSystem.Model.BaseFsm {

    public class FiniteStateMachine<T>
    {
        /// <summary>
        /// Passed to every Enter, Execute and Exit; ChangeOwner swaps it without touching the
        /// current state.
        /// </summary>
        protected T Owner;
        //Store states
        private Dictionary<String, FSMState<T>> mStateDic;

        public FSMState<T> CurrentState;

        protected FSMState<T> PreviousState;

        protected FSMState<T> GlobalState;

        public FiniteStateMachine(T owner)
        {
            CurrentState = null;
            PreviousState = null;
            GlobalState = null;
            Owner = owner;
            mStateDic = new Dictionary<string, FSMState<T>>();
        }

        public void ChangeOwner(T owner)
        {
            Owner = owner;
        }

		/**
		 * when this function called, the statemachine will detect all transitions of current state.
		 * if some transition requirement fullfiled, statemachine invoked some eventcontainer,
		 * and then statemachine will enter next state and run lastly. 
		 */
		public virtual void Update()
		{
			// GlobalState is only ever set to null in this class, so this runs only if a subclass
			// assigns it.
			if(GlobalState != null)
				GlobalState.Execute(Owner);
			if (CurrentState != null)
            {
				// update state
                CurrentState.Execute(Owner);
			}
        }

        public virtual void FinishChangeState(FSMState<T> NewState)
        {
            // A null target is ignored, leaving both the current and the previous state unchanged.
            if(NewState == null)
            {
                return;
            }
            // Recorded before the switch, so RevertToPreviousState after going from A to B returns
            // to A, and a second call returns to B.
            PreviousState = CurrentState;

            if (CurrentState != null)
            {
                // The old state exits before the new one enters; the new Enter then resets its
                // transitions, so a flag left over from a previous visit cannot fire at once.
                CurrentState.Exit(Owner);
            }

            CurrentState = NewState;
            if (CurrentState != null)
            {
                CurrentState.Enter(Owner);
            }
        }

		public virtual void ChangeState(string name)
		{
			FSMState<T> state = GetState(name);
			if(state != null)
			{
				// Needs a current state. Forcing the matching transition does not switch
				// immediately; the switch happens when the current state's next Execute reaches
				// it, unless an earlier transition finishes first. Nothing happens if no
				// transition leads to that state or it was built with bForce false.
				Transition<T> trans = CurrentState.GetTransition(state);
				if(trans != null)
				{
					trans.ForceFinish();
				}
			}
		}

        public virtual void RevertToPreviousState()
        {
            if (PreviousState != null)
                FinishChangeState(PreviousState);
        }

		public virtual void AddState(string name, FSMState<T> state)
		{
			// Duplicate names are ignored; the first state registered under a name is kept.
			if(mStateDic.ContainsKey(name) == false)
			{
				mStateDic.Add(name, state);
			}
		}

		public virtual FSMState<T> GetState(string name)
		{
			if(mStateDic.ContainsKey(name))
				return mStateDic[name];
			return null;
		}

		///<summary>
		/// Get Current State name.
		///</summary>
		public virtual string GetCurrentState()
		{
			// Linear reverse lookup; returns an empty string when the current state is null or was
			// never registered.
			foreach(var state in mStateDic)
			{
				if(state.Value == CurrentState)
					return state.Key;
			}
			return string.Empty;
		}


		public Dictionary<string, FSMState<T>>.ValueCollection GetAllState()
		{
			// A live view of the dictionary values, so later AddState calls show up in it.
			return mStateDic.Values;
		}

        // reset all pre data
        public virtual void Reset()
        {
            // if your enter state function is doing something need reset, implements it. 
        }
    }

	public abstract class FSMState<T>
	{
		public string mParam;
		/// <summary>
		/// if condition is fullfiled, transition transit current state to another state, and store current state transition at mFinishTransition. 
		/// if the mFinishTransition is null, means current state no transition, it can't transit to anyone state.
		/// </summary>
		protected Transition<T> mFinishTransition;
		protected FiniteStateMachine<T> mStateMachine;
		/// <summary>
		/// Order matters: Execute stops at the first finished transition, so earlier entries win
		/// when several are ready.
		/// </summary>
		protected List<Transition<T>> mTransitions = new List<Transition<T>>();
		private EventContainer<T> mStartEvents = new EventContainer<T>();

		public FSMState(FiniteStateMachine<T> sm)
		{	mStateMachine = sm;		}

		/* Add a new trans from this state to another state.
		 * input:
		 *    	@trans
		 * notes: 
		 *     if this state has already a trans to dest state, please remove it first.
		 */
		public void AddTransition(Transition<T> trans)
		{	mTransitions.Add(trans);	}


		public Transition<T> GetTransition(FSMState<T> dest)
		{
			for(int i =0; i< mTransitions.Count; ++i)
			{
				Transition<T> trans = mTransitions[i];
				// Returns the first transition whose destination is the same state object.
				if(trans.mDestState == dest)
					return trans;
			}
			return null;
		}


		public virtual void Enter(T entity)
		{
			for(int i =0; i< mTransitions.Count; ++i)
			{
				Transition<T> t = mTransitions[i];
				// Clears finished flags so a transition that fired on a previous visit does not
				// fire again immediately.
				t.Reset();
			}
			CallStartEvent(entity);
		}

		public virtual void Execute(T entity)
		{
			for(int i = 0; i < mTransitions.Count; ++i)
			{
				Transition<T> trans = mTransitions[i];
				// Action runs before Finished, and transitions after the first finished one are
				// not polled on that frame.
				trans.Action(entity);
				if(trans.Finished(entity))
				{
					// Stored before the switch because FinishChangeState calls this state's Exit
					// at once, which fires this transition's finish events.
					mFinishTransition = trans;
					mStateMachine.FinishChangeState(trans.mDestState);
					break;
				}
			}
		}

		public virtual void Exit(T entity)
		{
			// mFinishTransition is not cleared on Exit or Enter, so it holds the last transition
			// that completed from this state.
			if(mFinishTransition != null)
			{	mFinishTransition.CallFinishEvent(entity);	}
		}

		public void RegisterStartEvent(EventContainer<T>.OnStateChangeFunc func)
		{mStartEvents.Register(func);	}
		public void UnregisterStartEvent(EventContainer<T>.OnStateChangeFunc func)
		{mStartEvents.Unregister(func);	}
		public void CallStartEvent(T owner)
		{	mStartEvents.CallEvent(owner);	}
	}

    public abstract class Transition<T>
    {
        protected bool mFinished;
        /// <summary>
        /// Sort key for the priority-ordered AddTransition methods in the state subclasses; the
        /// base AddTransition ignores it.
        /// </summary>
        public int priority;

        private EventContainer<T> mFinishEvents;

        public FSMState<T> mDestState;
        /// <summary>
        /// When false, ForceFinish, and so ChangeState, has no effect on this transition; every
        /// subclass shown passes true.
        /// </summary>
        protected bool mCanForceFinish = true;

        public Transition(FSMState<T> DestState, bool bForce)
        {
            mDestState = DestState;
            mCanForceFinish = bForce;
            mFinishEvents = new EventContainer<T>();
        }

        public virtual void Action(T entity)
        {
        }
        public virtual bool Finished(T entity)
        {
            return mFinished;
        }

        public virtual void ForceFinish()
        {
            if (mCanForceFinish)
            {
                mFinished = true;
            }
        }


        public void RegisterFinishEvent(EventContainer<T>.OnStateChangeFunc func)
        {	mFinishEvents.Register(func); }

        public void UnregisterFinishEvent(EventContainer<T>.OnStateChangeFunc func)
        {   mFinishEvents.Unregister(func);    }

        public void CallFinishEvent(T owner)
        {   mFinishEvents.CallEvent(owner);    }

        public virtual void Reset()
        {   mFinished = false; }
    }

    public class EventContainer<T>
    {
        public delegate void OnStateChangeFunc(T owner);

        public event OnStateChangeFunc mEvent;

        public void Register(OnStateChangeFunc func)
        {	mEvent += func;	}

        public void Unregister(OnStateChangeFunc func)
        {   mEvent -= func;    }

        public void UnregisterAll()
        {	mEvent = null;	}

        public void CallEvent(T owner)
        {
            // The event is null when nothing is registered or after UnregisterAll, hence the
            // check.
            if (mEvent != null)
                mEvent(owner);
        }
    }

    public class BoolTransition<T> : Transition<T>
    {
        /// <summary>
        /// simple transition, only one condition item, and dest transit is only one too
        /// </summary>
        /// <param name="DestState"></param>
        public BoolTransition(FSMState<T> DestState) : base(DestState, true)
        {
        }
        /// <summary>
        /// Finishes on the first Action, so the owning state leaves on its first Execute unless an
        /// earlier transition finishes first.
        /// </summary>
        public override void Action(T entity)
        {
            mFinished = true;
        }

        public override bool Finished(T entity)
        {
            return mFinished;
        }

    }
    /*
	 * Transition could auto transit when finish event happened. 
	 */
	public class FinishAttackTransition : Transition<StateAIMO>
	{
		public FinishAttackTransition(FSMState<StateAIMO> DestState) : base(DestState, true)
		{
		}
		
		public override void Action (StateAIMO entity)
		{
			// Finishes once no attack object remains and the boss is not walking toward sweep
			// range.
			if(entity.attackObject == null && entity.huntingToTargetPosition == false)
			{
				mFinished = true;
                ATrace.LogWarning("FinishAttackTransition");
            }
        }

        public override bool Finished(StateAIMO entity)
        {
            return mFinished;
        }
    }

    public class FinishResetTransition : Transition<StateAIMO>
    {
        public FinishResetTransition(FSMState<StateAIMO> DestState) : base(DestState, true)
        {
        }

		public override void Action(StateAIMO entity)
        {
            // 跑位情况下，无视所有状态直接跳出 
            if (entity.attackObject != null || entity.huntingToTargetPosition)
                return;

            // The checks below each block the return to attacking: pushback or repel, being hit, a
            // host special attack, less than 0.5 s since the last hit, and any remaining silence
            // time.
            PKBossAIMO boss = entity as PKBossAIMO;
            Controller.MobsMoveController.MobsMove ms = boss.moveController.GetMovingStatus();
            // moving status
            if (ms == Controller.MobsMoveController.MobsMove.MM_PUSHBACK ||
                ms == Controller.MobsMoveController.MobsMove.MM_REPEL
                )
            {
                return;
            }

            if (boss.attackerRecorder.IsBeingAttcked() ||
                HostCharacter.Instance.IsDoingSpecialAttack()
                )
            {
                return;
            }
            if ((Time.time - boss.m_lastBeAttackedTime) < 0.5f)
                return;

            if (boss.m_silenceTime > 0.0f)
                return;

            // Reached only when every check above passed; once set, the flag stays until the next
            // Enter resets it.
            mFinished = true;
        }

        public override bool Finished(StateAIMO entity)
        {
            return mFinished;
        }
    }

    public class GetAttackedTransition : Transition<StateAIMO>
    {
        public GetAttackedTransition(FSMState<StateAIMO> DestState) : base(DestState, true)
        {
        }

        public override void Action(StateAIMO entity)
        {
            Controller.BattleInfoCtl.HostInfo info = Controller.BattleInfoCtl.GetHostInfo();
            // Needs both conditions: the host is in a skill status other than HCS_NONE and the
            // boss is under attack.
            if (info.hcs != Controller.BattleInfoCtl.HostCharacterSkillStatus.HCS_NONE)
            {
                PKBossAIMO boss = entity as PKBossAIMO;
                if (boss.attackerRecorder.IsBeingAttcked())
                {
                    mFinished = true;
                }
            }
        }
        public override bool Finished(StateAIMO entity)
        {
            return mFinished;
        }
    }

    public class OutofBattleTransition : Transition<StateAIMO>
    {
        public OutofBattleTransition(FSMState<StateAIMO> DestState) : base(DestState, true)
        {
        }

        public override void Action(StateAIMO entity)
        {
            Controller.BattleInfoCtl.HostInfo info = Controller.BattleInfoCtl.GetHostInfo();
            // Either condition finishes the transition: the host has no skill status, or the boss
            // is no longer under attack.
            if (info.hcs == Controller.BattleInfoCtl.HostCharacterSkillStatus.HCS_NONE)
            {
                mFinished = true;
            }
            PKBossAIMO boss = entity as PKBossAIMO;
            if (!boss.attackerRecorder.IsBeingAttcked())
            {
                mFinished = true;
            }
        }
        public override bool Finished(StateAIMO entity)
        {
            return mFinished;
        }
    }
}
