/*
 * Idle state for the entrusted host. It only logs on entry and otherwise defers to HostAIState, so
 * leaving it is decided entirely by its transitions to attack and under-attack.
 */
using Bravebex.BattleSystem.Model.AI;
namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnIdleState : HostAIState
    {
        public EnIdleState(FiniteStateMachine<HostCharacter> sm) : base(sm)
        {

        }

        public override void Enter(HostCharacter entity)
        {
            ATrace.Log("Enter : EnIdleState State.");
            base.Enter(entity);
        }

        public override void Execute(HostCharacter entity)
        {
            base.Execute(entity);
        }

        public override void Exit(HostCharacter entity)
        {
            base.Exit(entity);
        }
    }
}
