/*
 * Moves the host out of the attack state once no special or sweep attack is running and the static
 * sequence window from EnAttackState has expired.
 */
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnFinishAttackTransition : Transition<HostCharacter>
    {
        public EnFinishAttackTransition(FSMState<HostCharacter> DestState) : base(DestState, true)
        {
        }

        public override void Action(HostCharacter entity)
        {
            if (!entity.IsDoingSpecialAttack() && !entity.IsDoingSweepAttack() && !EnAttackState.IsInSequecneSkillTime())
            {
                ATrace.Log("EnFinishAttackTransition", Helper.Debugger.TRACE_TYPE.Host);
                // Nothing in this class clears mFinished, so once set it stays true here.
                mFinished = true;
            }
        }

        public override bool Finished(HostCharacter entity)
        {
            return mFinished;
        }
    }
}
