using System;
using System.Collections.Generic;

namespace Utils.State
{
    /// <summary>
    /// Holds one current state and moves to another only along a transition declared legal by
    /// the exact types of both states. The first state may be any.
    /// </summary>
    public class StateMachine
    {
        private Dictionary<Type, HashSet<Type>> legalTransitions = new Dictionary<Type, HashSet<Type>>();

        public IState CurrentState { get; private set; }

        public void SetLegalTransition(Type from, Type to)
        {
            HashSet<Type> targets;
            if (!legalTransitions.TryGetValue(from, out targets))
            {
                targets = new HashSet<Type>();
                legalTransitions[from] = targets;
            }
            targets.Add(to);
        }

        /// <summary>
        /// Exits the current state with the next one, then enters the next. Returns false and
        /// stays put when the transition is not legal.
        /// </summary>
        public bool SetState(IState state)
        {
            if (CurrentState != null)
            {
                HashSet<Type> targets;
                if (!legalTransitions.TryGetValue(CurrentState.GetType(), out targets) || !targets.Contains(state.GetType()))
                    return false;
                CurrentState.OnExit(state);
            }
            CurrentState = state;
            state.OnEnter();
            return true;
        }
    }
}
