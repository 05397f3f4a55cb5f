/*
 * A sweep-style boss skill that destroys itself on a countdown. Each frame lowers fStartTime and
 * destroys the skill once it reaches zero. The combo event with parameter 3 resets the countdown
 * to 1 second and advances the combo effect. Only big-jet attacks can interrupt it, and it then
 * destroys itself 0.3 s later.
 */
using UnityEngine;
using System;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
    [RequireComponent(typeof(BreakAttackVO))]
    public class AutoBreakAttackMO : AutoSweepAttackMO
    {
        [System.NonSerialized]
        BreakAttackVO vo;

        protected override void OnStart()
        {
            base.OnStart();
            this.vo = this.ValueObject as BreakAttackVO;
        }

        protected override void OnUpdate()
        {
            fStartTime -= Time.deltaTime;
            base.OnUpdate();
            if (fStartTime <= 0)
            {
                vo.StopAllEffects();
                DestroySkill();
                ATrace.LogWarning("-----AutoBreakAttackMO: DestroySkill()");
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        public override void OnComboAttackEvent(AnimationEvent e)
        {
            if (e.intParameter == 3)
            {
                fStartTime = 1;
                comboTicketEffect++;
                m_CurrentCombo = comboTicketEffect;
            }
            PlayCurrentComboEffect();
        }

        public override bool CanInterruptBySkill(SkillAttackMO skillOpt)
        {
            // Accepts the interruption at once but delays destruction through a name-based Invoke;
            // every other attack is refused.
            if (skillOpt.GetType() == typeof(BigJetAttackMO))
            {
                Invoke("DestroySkill", 0.3f);
                Debuger.Log("AutoSweepAttackMO : interrupt by skill " + skillOpt);
                return true;
            }
            return false;
        }
    }
}
