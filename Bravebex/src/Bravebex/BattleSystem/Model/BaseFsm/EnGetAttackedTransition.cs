/*
 * Sends the host to the under-attack state when the boss has an attack object and the host's skill
 * status is HCS_NONE.
 */
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnGetAttackedTransition : Transition<HostCharacter>
    {
        public EnGetAttackedTransition(FSMState<HostCharacter> DestState) : base(DestState, true)
        {
        }

        public override void Action(HostCharacter entity)
        {
			// The status check keeps a host that is mid-skill from being switched; the transition
			// waits until no skill status is set.
			if ((PKBossAIMO.Instance.GetAttackObject() != null) && (entity.curSkillStatus == BattleInfoCtl.HostCharacterSkillStatus.HCS_NONE))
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
