/*
 * While the host is under attack, fires slot 0 whenever the boss's current attack object carries a
 * CrashPreDuelAttackMO or CrashAttackMO and the break trigger finds a breakable target. The check
 * repeats on every Execute, so slot 0 may be requested on many consecutive frames.
 */
using Bravebex.BattleSystem.Model.AI;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnBeAttackedState: HostAIState
    {
        public EnBeAttackedState(FiniteStateMachine<HostCharacter> sm) : base(sm)
        {

        }

        public override void Enter(HostCharacter entity)
        {
            base.Enter(entity);
            ATrace.Log("Enter : EnBeAttackedState", Helper.Debugger.TRACE_TYPE.Host);
        }

        public override void Execute(HostCharacter entity)
        {

            // Stays null when the boss has no attack object or that object has no SkillAttackMO,
            // and the check is then skipped.
            SkillAttackMO attackMO = null;
            if (PKBossAIMO.Instance.GetAttackObject() != null)
            {
                attackMO = PKBossAIMO.Instance.GetAttackObject().GetComponent<SkillAttackMO>();

            }
            if (attackMO != null)
            {
                // Exact type comparison, so subclasses of these two attack types do not match.
                if (attackMO.GetType() == typeof(CrashPreDuelAttackMO) || attackMO.GetType() == typeof(CrashAttackMO))
                {

                    if (entity.m_BreakTrigger.CanTriggerBreak())
                    {
                        entity.DoSkill(0);
                    }
                    
                }

            }

            base.Execute(entity);
        }

        public override void Exit(HostCharacter entity)
        {
            base.Exit(entity);
        }
    }
}
