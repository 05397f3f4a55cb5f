/*
 * A timed sweep skill that destroys itself when fStartTime runs out, starting from 1 second. Each
 * combo event with parameter 0 resets the timer to 0.5 s and moves to the next combo effect. Any
 * attack may interrupt it.
 */
using UnityEngine;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
    [RequireComponent(typeof(SweepAttackVO))]
    public class AutoSweepAttackMO : SweepAttackMO
    {
        [System.NonSerialized]
        SweepAttackVO vo;

        /// <summary>
        /// Starts at -1 so that the first parameter-0 event selects combo 0.
        /// </summary>
        protected int comboTicketEffect = -1;

        protected float fStartTime = 1.0f;

        protected override void OnStart()
        {
            OnSkillStart();
            vo = this.GetComponent<SweepAttackVO>();
            this.ValueObject = vo;
            // Resets the timer and combo index on every start, which matters when a pooled
            // instance is reused.
            ResetInitParam();
        }

        protected void ResetInitParam()
        {
            fStartTime = 1.0f;
            comboTicketEffect = -1;
        }

        protected override void OnUpdate()
        {
            fStartTime -= Time.deltaTime;
            base.OnUpdate();

            if (fStartTime <= 0)
            {
                vo.StopAllEffects();
                DestroySkill();
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        public override void OnComboAttackEvent(AnimationEvent e)
        {
            if (e.intParameter == 0)
            {
                fStartTime = 0.5f;
                comboTicketEffect++;
                m_CurrentCombo = comboTicketEffect;
            }
            PlayCurrentComboEffect();
        }

        public override bool CanInterruptBySkill(SkillAttackMO skillOpt)
        {
            return true;
        }

    }
}
