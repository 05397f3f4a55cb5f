/*
 * Boss crash attack, a thorn attack that tracks its caster while the caster's x decreases. OnStart
 * zeroes the caster's velocity and calls Enable followed by Disable(0.1f). On each update, passing
 * m_ChangeAnimationPos triggers the poke action and passing m_BreakAnimationPos starts the
 * caster's slow motion once. Meanwhile move speed eases toward the VO's relative speed, and
 * reaching m_EndPosition_X deals the final hit and destroys the skill after 0.3 s. A parry
 * interrupts the attack by putting the boss into duel mode, while an exact SweepAttackMO cannot
 * interrupt it.
 */
using System;
using System.Collections.Generic;
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;


namespace Bravebex.BattleSystem.Model
{
    public class CrashAttackMO: ThornAttackMO
    {
        [NonSerialized]
        private CrashAttackVO vo;

        /// <summary>
        /// The caster as a StateAIMO; OnEnd, PlayThornAction and CanInterruptBySkill cast it
        /// further to PKBossAIMO.
        /// </summary>
        StateAIMO         hostAIObject;

        /// <summary>
        /// Latch so slow motion starts once per run.
        /// </summary>
        bool showSlowAnimaton;
        /// <summary>
        /// Set by PlayThornAction, so the poke plays once.
        /// </summary>
        bool changeAnimation;

        /// <summary>
        /// Null until the end position is reached, then the list returned by TakeEffectToTarget; it
        /// also serves as the flag that the final hit has happened.
        /// </summary>
        protected List<SkillCasterMO> hittedTargets;
        
		public CrashAttackMO()
		{
		}

        protected override void OnStart()
        {
            base.OnStart();
            this.ValueObject = GetComponent<CrashAttackVO>();
            vo = this.ValueObject as CrashAttackVO;
            vo.m_Caster.fastbody.velocity = Vector2.zero;

            hostAIObject = vo.m_Caster as StateAIMO;
            showSlowAnimaton = false;
            changeAnimation = false;

            hostAIObject.animController.UpdateMovementBlendSpeed(1.0f);
            hittedTargets = null;

            Enable();
            Disable(0.1f);
        }

        protected override void OnUpdate()
        {
            // Snaps to the caster every frame before the base update runs.
            transform.position = vo.m_Caster.transform.position;

            base.OnUpdate();

            if (!changeAnimation)
            {
                // Only x is compared; both thresholds are crossed by x falling below them.
                if (hostAIObject.transform.position.x < vo.m_ChangeAnimationPos)
                {
                    PlayThornAction();
                }
            }

            {
                if (!showSlowAnimaton)
                {
                    if (hostAIObject.transform.position.x < vo.m_BreakAnimationPos)
                    {
                        showSlowAnimaton = true;
                        
                        // A fresh, empty AnimationEvent is passed to OnSlowMotion.
                        AnimationEvent animEvnet = new AnimationEvent();
                        hostAIObject.OnSlowMotion(animEvnet);
                    }
                }

                float curRelativeMoveSpeed = hostAIObject.GetMoveSpeed();
                // Lerp with deltaTime as the factor closes about that fraction of the gap each
                // frame, roughly 1/60 of the difference at 60 fps.
                float resultSpeed = Mathf.Lerp(curRelativeMoveSpeed, vo.m_RelativeMoveSpeed, 1f * Time.deltaTime);

                hostAIObject.SetMoveSpeed(resultSpeed);
            }

            if (hittedTargets == null)
            {

                if (hostAIObject.transform.position.x <= vo.m_EndPosition_X)
                {
                    Disable(10000f);
                    // Final hit with radius 10; DestroySkill is invoked by name 0.3 s later, so
                    // that method must keep its name.
                    hittedTargets = TakeEffectToTarget(10f);

                    Invoke("DestroySkill", 0.3f);
                }
            }
        }

        protected override void OnEnd()
        {
            vo.m_PokeEffect.SetActive(false);
            hittedTargets = null;
            Disable(10000f);

            // Returns the boss to idle and re-enables its AI through the PKBossAIMO singleton.
            var pk = hostAIObject as PKBossAIMO;
            pk.moveController.DoIdle();
            PKBossAIMO.Instance.EnableAI(true);

            hostAIObject.animController.UpdateMovementBlendSpeed(0f);

            base.OnEnd();
        }

        private void PlayThornAction()
        {
            changeAnimation = true;

            var boss = hostAIObject as PKBossAIMO;
            boss.animController.TriggerAction(CharacterActionType.Action_Poke);
            Disable(0.5f);
        }

        public override bool CanInterruptBySkill(SkillAttackMO skillOpt)
        {
            ATrace.LogWarning("CrashAttackMO: InterruptBySkill:" + skillOpt);

            // Exact type checks: a ParryAttackMO sends the boss into duel mode and destroys this
            // skill after 0.3 s; an exact SweepAttackMO cannot interrupt; every other skill can,
            // without those side effects.
            if (skillOpt.GetType() == typeof(ParryAttackMO))
            {
                (hostAIObject as PKBossAIMO).EnterDuelMode();
                Invoke("DestroySkill", 0.3f);

                return true;
            }
            else if (skillOpt.GetType() == typeof(SweepAttackMO))
            {
                return false;
            }

            return true;
        }

        public override void PlayEffect(int combo)
        {
            // Ignores the combo and only shows the poke effect, which OnEnd hides.
            vo.m_PokeEffect.SetActive(true);
        }
    }
}
