/*
 * Builds the host's automatic-play state machine from idle, attack, under-attack and duel-attack
 * states. Its transitions lead from idle to attack, from attack to idle, from idle and attack to
 * under-attack, and from under-attack back to idle. The duel-attack state gets no transitions
 * here, so it is only entered by being selected by name. Update does nothing until m_Enable is set
 * true.
 */
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class HostEntrustStateMachine : FiniteStateMachine<HostCharacter>
    {
        /// <summary>
        /// Off by default; while it is false, Update skips the base machine entirely, so no state
        /// runs and no transition is tested.
        /// </summary>
        public bool m_Enable = false;

        public HostEntrustStateMachine(HostCharacter owner) : base(owner)
        {
            EnAttackState attackState = new EnAttackState(this);

            EnIdleState idleState = new EnIdleState(this);

            EnBeAttackedState beAttackedState = new EnBeAttackedState(this);

            EnDuelAttackState duelAttackState = new EnDuelAttackState(this);

            // Attack and idle form a loop: idle returns to attack once the boss has no attack
            // object with a SkillAttackMO.
            attackState.AddTransition(new EnFinishAttackTransition(idleState));
            idleState.AddTransition(new EnFinishResetTransition(attackState));

            idleState.AddTransition(new EnGetAttackedTransition(beAttackedState));

            beAttackedState.AddTransition(new EnOutofBattleTransition(idleState));

            attackState.AddTransition(new EnGetAttackedTransition(beAttackedState));

            this.AddState("EnIdleState", idleState);
            this.AddState("EnAttackState", attackState);
            this.AddState("EnBeAttackedState", beAttackedState);
            this.AddState("EnDuelAttackState", duelAttackState);
        }

        public override void Update()
        {
            if (!m_Enable)
            {
                return;
            }
            base.Update();
        }
    }
}
