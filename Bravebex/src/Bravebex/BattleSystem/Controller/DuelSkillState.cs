/*
 * Runs a duel as a combo state. Each press adds a ticket. A combo check with no ticket sends
 * BreakDuel to the animator, and every check then clears the ticket. Stop ends the duel at once
 * and moves to the empty state. The thorn attack is disabled on entry and again on exit.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Utils.State;
using Debug = Debuger;

namespace Bravebex.BattleSystem.Controller
{
    public class DuelSkillState : ComboSkillState
    {
        /// <summary>
        /// Set by Stop; OnExit logs an error when the state is left without it.
        /// </summary>
        bool stop;

        public DuelSkillState(HostCharacter caster, int skillID, CoolDownTable coolTable, SweepAttackMO[] tmpAttacks)
			: base(caster, skillID, coolTable, tmpAttacks)
        {
        }

        /// <summary>
        /// Unlike the base, waits for layer 1 to be Empty only after Stop.
        /// </summary>
        public override void OnUpdate()
        {
            if (stop)
            {
                if (skillCaster.animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
                {
                    skillCaster.animController.SetTrigger("AttackEnd", 0);
                    stateMachine.doEmptyState(null);
                }
            }
        }

        public void Stop()
        {
            DuelAttackMO duelAttack = currentAttack as DuelAttackMO;
            if (duelAttack != null)
                duelAttack.StopAllEffect();

            stop = true;
            if (currentAttack != null)
                skillCaster.OnSkillEnd(currentAttack);
            skillCaster.animController.SetTrigger("AttackEnd", 0);
            stateMachine.doEmptyState(null);
        }

        override public int ReEnter( int skillID)
        {
            // An Empty layer 1 means no duel animation is running, so the press restarts the duel
            // attack with zero tickets; otherwise the press is banked for the next combo check.
            // Both paths return 1.
            if (skillCaster.animator.GetCurrentAnimatorStateInfo(1).IsName("Empty"))
            {
                skillCaster.animController.TriggerAction(CharacterActionType.Action_Duel);
                m_ShortCombo.Ticket = 0;
                return 1;
            }
            else
            {
                m_ShortCombo.Ticket++;
            }

            return 1;
        }

        public override void OnEnter()
        {
            m_ShortCombo.Ticket = 0;
            base.OnEnter();
            stop = false;
            m_ThornAttack.Disable(10);
        }

        public override void OnExit(IState nextState)
        {
            m_ThornAttack.Disable(5);
            if (!stop)
            {
                Debug.LogError("Wrong state!");
            }

            // Does not call the base exit; it only restores the animation speed.
            SetAnimationRatio(1f);
        }

        public override void OnComboCheck(AnimationEvent e)
        {
            if (m_ShortCombo.Ticket <= 0)
            {
                Animator animator = skillCaster.animator;
                animator.SetTrigger("BreakDuel");  
            }

            m_ShortCombo.Ticket = 0;
        }


        public override void OnAttack(AnimationEvent e)
        {
            // The event's int parameter picks the attack to cast and its slot in m_CurrentAttacks;
            // its float parameter is the damage delay.
            currentAttack = skillCaster.CastSkill(e.intParameter) as SweepAttackMO;
			attackPS.Initialize(currentAttack.gameObject, false);
            m_CurrentAttacks[e.intParameter] = currentAttack;
            currentAttack.SetCurrentCombo(m_ShortCombo.Count);
            currentAttack.SetDamageDelay(e.floatParameter);
        }
    }
}
