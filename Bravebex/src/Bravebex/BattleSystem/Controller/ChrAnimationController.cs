/*
 * Wraps a character's Animator for battle code. Parameter setters look the name up in the
 * character's condition table and write only when the kind matches; on a mismatch they log an
 * error instead. TriggerAction maps character actions to animator triggers. The skill and
 * be-attacked methods drive the caster's own animator. OnUpdate eases the Speed float toward the
 * target set by UpdateMovementBlendSpeed.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model.BaseFsm;
using Bravebex.BattleSystem.Model;

namespace Bravebex.BattleSystem.Controller
{
    public class ChrAnimationController
    {
        private CharacterCondition chrCondition;
        protected Animator animator;

        private float Speed = 1;
        
        /// <summary>
        /// Takes the animator from the owner's skill value object. Only this constructor sets
        /// chrCondition, which every SetTrigger overload reads.
        /// </summary>
        public ChrAnimationController(CharacterCondition chrCondition)
        {
            this.chrCondition = chrCondition;
            this.animator = chrCondition.owner.skillValueObject.animator;
        }

        /// <summary>
        /// Finds the animator among the model's children. With a null condition or model the
        /// animator stays null and the assertion fails.
        /// </summary>
        public ChrAnimationController(BaseCondition chrCondition)
        {
            InitAnimator(chrCondition != null ? chrCondition.Model : null);
        }

        /// <summary>
        /// Used to init the controller attribute ! Must be call before calling animator method
        /// </summary>
        /// <param name="obj">hold reference game Object</param>
        private void InitAnimator(GameObject obj)
        {
            if (obj != null)
            {
                animator = obj.GetComponentInChildren<Animator>();
            }

            Debug.Assert(animator != null);
        }

        /// <summary>
        /// Reports the failed call.
        /// </summary>
        protected void ReportFailedCall()
        {
            ATrace.Log("Components has no animator");
        }
       
        public virtual void OnUpdate()
        {
            // Moves 20% of the remaining gap per call. From 0 toward 1 the value goes 0.2, 0.36,
            // 0.488, so the blend settles over several frames.
            float currentSpeed = animator.GetFloat("Speed");
            currentSpeed = Mathf.Lerp(currentSpeed, Speed, 0.2f);
            animator.SetFloat("Speed", currentSpeed);
        }

        protected void SetTrigger(string trigger)
        {
            // Each overload requires the parameter to exist with the matching type, so a wrong
            // name or type is logged instead of being sent to the Animator.
            Parameters p = chrCondition.Get(trigger);
            if (p != null && p.type == ParametersType.PT_Trigger)
                animator.SetTrigger(trigger);
            else
                Debuger.LogError("SetTrigger Error! name:" + trigger);
        }

        protected void SetTrigger(string trigger, bool value)
        {
            Parameters p = chrCondition.Get(trigger);
            if (p != null && p.type == ParametersType.PT_Bool)
                animator.SetBool(trigger, value);
            else
                Debuger.LogError("SetTrigger Error! name:" + trigger + " value:" + value);
        }

        public void SetTrigger(string trigger, int value)
        {
            Parameters p = chrCondition.Get(trigger);
            if (p != null && p.type == ParametersType.PT_Integer)
                animator.SetInteger(trigger, value);
            else
                Debuger.LogError("SetTrigger Error! name:" + trigger + " value:" + value);
        }

        public void SetTrigger(string trigger, float value)
        {
            Parameters p = chrCondition.Get(trigger);
            if (p != null && p.type == ParametersType.PT_Float)
                animator.SetFloat(trigger, value);
            else
                Debuger.LogError("SetTrigger Error! name:" + trigger + " value:" + value);
        }

        public virtual  void TriggerAction(CharacterActionType caType)
        {
            ATrace.Log("ChrAniamtionController:TriggerAction:" + caType, "Host");
            switch (caType)
            {
                // Respawn also sets the Entrance bool. Action types without a case are ignored.
                case CharacterActionType.Action_Respawn:
                    SetTrigger("Respawn");
                    SetTrigger("Entrance", true);
                    break;
                case CharacterActionType.Action_Separate_Duel:
                    SetTrigger("SeparateDuel");
                    break;
                case CharacterActionType.Action_Duel:
                    SetTrigger("DuelAttack");
                    break;
                case CharacterActionType.Action_Duel_Abort:
                    SetTrigger("BreakDuel");
                    break;
            }
        }

        public virtual void ResetSkillTriggers()
        {
            animator.ResetTrigger("GetAttack");
        }

        public virtual bool TriggerSkillAnimation(SkillCasterMO caster, SkillAttackMO skillObject)
        {
            // Uses the caster's animator, not the one held by this controller.
            Animator chrAnimator = caster.skillValueObject.animator;
 
            string trigger = skillObject.ValueObject.m_AnimationTrigger;
            chrAnimator.SetTrigger(trigger);
            // Clears pending jump triggers so they don't fire after the skill animation starts.
            chrAnimator.ResetTrigger("Jump");
            chrAnimator.ResetTrigger("DoubleJump");
            return true;
        }

        public virtual bool TriggerBeAttackedAnimation(SkillCasterMO caster, SkillAttackMO attacker)
        {
            if (!caster.IsAlived())
                return false;

            // The type test is exact, so a subclass of DuelAttackMO still plays the hit reaction.
            if (attacker.GetType() == typeof(DuelAttackMO))
            {
                return false;
            }

            Animator animator = caster.skillValueObject.animator;
            // GetPush is true only for big jet attacks.
            bool duel = attacker.GetType() == typeof(BigJetAttackMO);
            animator.SetTrigger("GetAttack");
            animator.SetBool("GetPush", duel);

            // In the air the hit trigger is taken back and DoEmpty fires instead.
            if (!caster.IsGrounded())
            {
                animator.ResetTrigger("GetAttack");
                animator.SetTrigger("DoEmpty");
            }
            return true;
        }

        public virtual void UpdateMovementBlendSpeed(float speed)
        {
            Speed = speed;
        }
    }
}
