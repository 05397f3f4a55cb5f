/*
 * State contract; OnExit receives the incoming state so the exiting one can react to it.
 */
using UnityEngine;

namespace Utils.State
{
    public interface IState
    {
        void OnEnter();
        void OnExit(IState nextState);
        void OnUpdate();
    }
}
