/*
 * Returns the host from the under-attack state to idle as soon as the boss has no attack object,
 * checked each time Action is called.
 */
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnOutofBattleTransition : Transition<HostCharacter>
    {
        public EnOutofBattleTransition(FSMState<HostCharacter> DestState) : base(DestState, true)
        {
        }

        public override void Action(HostCharacter entity)
        {
            if (PKBossAIMO.Instance.GetAttackObject() == null)
            {
                mFinished = true;
            }
        }

        public override bool Finished(HostCharacter entity)
        {
            return mFinished;
        }
    }
}
