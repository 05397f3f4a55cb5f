/*
 * Adds a short-combo ticket counter to the normal skill state. Entering the state or pressing a
 * combo skill again adds a ticket. Each combo-check animation event either spends a ticket to
 * continue or ends the combo. Once the combo is marked broken, OnUpdate waits for animation layer
 * 1 to reach Empty, then tells the caster the skill ended and moves the state machine to its empty
 * state. Pressing any other skill resets the combo.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Utils.State;
using Debug = Debuger;

namespace Bravebex.BattleSystem.Controller
{
    public class ComboSkillState : NormalSkillState
    {
        protected bool bComboBreak;  // break should be record for empty animation

        public ComboSkillState(HostCharacter caster, int skillID, CoolDownTable coolTable, SweepAttackMO[] tmpAttacks)
			: base(caster, skillID, coolTable, tmpAttacks)
        {

        }

        public override void OnEnter()
        {
            bComboBreak = false;
            // The press that enters the state counts as a ticket.
            m_ShortCombo.Ticket++;
            base.OnEnter();
        }

        public override void ForceQuit()
        {
            if (currentAttack != null)
            {
                currentAttack.NotifyComboAttackEnd();
                skillCaster.OnSkillEnd(currentAttack);
                currentAttack.DestroySkill();
                currentAttack = null;
            }
            skillCaster.animController.SetTrigger("AttackEnd", 0);
        }
        
        public override void OnExit(IState nextState)
        {
            // Cleanup runs here only if OnComboCheck has not already ended the combo.
            if (!bComboBreak)
            {
                ForceQuit();
            }
            // ensure bComboBreak is true
            bComboBreak = true;
            
            ResetShortCombo();
            base.OnExit(nextState);
        }

        public override void OnUpdate()
        {
            if (bComboBreak)
            {
                CheckEmptyAnimation();
            }            
        }

        protected virtual bool CheckEmptyAnimation()
        {
            if (skillCaster.animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
            {
                skillCaster.animController.SetTrigger("AttackEnd", 0);
                if (currentAttack != null)
                    skillCaster.OnSkillEnd(currentAttack);
                stateMachine.doEmptyState(null);

                return true;
            }

            return false;
        }

        override public int ReEnter(int skillID)
        {
            // Sweep, break and duel break extend the combo. The result is 1 when the ticket was
            // not negative before the increment; otherwise the base decides.
            if (skillID == SkillIDs.SweepID || skillID == SkillIDs.BreakID || skillID == SkillIDs.DuelBreakID)
            {
                int tmpTicket = m_ShortCombo.Ticket;
                m_ShortCombo.Ticket++;
                if (tmpTicket >= 0)
                    return 1;
            }
            else
            {
                ResetShortCombo();
            }

            return base.ReEnter(skillID);
        }

        public bool InShortCombo()
        {
            return m_ShortCombo.Count > 0 || m_ShortCombo.Ticket > -1;
        }

        public bool InBreakCombo()
        {
            return InShortCombo() && m_ShortCombo.AttackID == 3;
        }

        public override void OnComboCheck(AnimationEvent e)
        {
            // Ends the combo when no ticket is left or the current attack is the last in its
            // chain. Example: ticket 1 at a check is spent and count goes 0 to 1; at the next
            // check ticket 0 ends it with AttackEnd 2.
            if (m_ShortCombo.Ticket <= 0 || (currentAttack != null && currentAttack.IsLastCombo()))
            {
                if (currentAttack != null)
                {
                    currentAttack.NotifyComboAttackEnd();
                }
                skillCaster.animController.SetTrigger("AttackEnd", m_ShortCombo.Count + 1);
                ResetShortCombo();
                bComboBreak = true;
            }
            else
            {
                m_ShortCombo.Count++;
                m_ShortCombo.Ticket--;
            }
        }

    }
}
