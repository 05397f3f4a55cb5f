/*
 * Fires slot 0 every 0.3 seconds while the state runs, timed in unscaled time so that
 * Time.timeScale does not change the rate.
 */
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnDuelAttackState : HostAIState
    {
        float _keyTimerInterval = 0.3f;

        public EnDuelAttackState(FiniteStateMachine<HostCharacter> sm) : base(sm)
        {

        }

        public override void Enter(HostCharacter entity)
        {
            base.Enter(entity);
            ATrace.Log("Enter : EnDuelAttackState", Helper.Debugger.TRACE_TYPE.Host);
        }

        public override void Execute(HostCharacter entity)
        {
            // The field starts at 0.3, so the first shot comes about 0.3 s after the first
            // Execute; Enter does not reset it, so a re-entry resumes from where the timer
            // stopped.
            _keyTimerInterval -= Time.unscaledDeltaTime;

            if (_keyTimerInterval < 0)
            {
                // Reset to the full interval rather than having it added, so overshoot from a long
                // frame is dropped.
                _keyTimerInterval = 0.3f;
                entity.DoSkill(0);
            }         

            base.Execute(entity);
        }

        public override void Exit(HostCharacter entity)
        {
            base.Exit(entity);
        }
    }
}
