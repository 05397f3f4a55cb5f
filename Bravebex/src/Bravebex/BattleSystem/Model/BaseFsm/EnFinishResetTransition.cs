/*
 * Lets the idle state go back to attacking once the boss has no attack object carrying a
 * SkillAttackMO, checked each time Action is called.
 */
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnFinishResetTransition : Transition<HostCharacter>
    {
        public EnFinishResetTransition(FSMState<HostCharacter> DestState) : base(DestState, true)
        {
        }
        public override void Action(HostCharacter entity)
        {
            SkillAttackMO attackMO = null;
            if (PKBossAIMO.Instance.GetAttackObject() != null)
            {
                attackMO = PKBossAIMO.Instance.GetAttackObject().GetComponent<SkillAttackMO>();

            }
            // Null covers both cases: no attack object at all, or one without a SkillAttackMO;
            // this class only ever sets mFinished true.
            if (attackMO == null)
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
