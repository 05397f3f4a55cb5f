/*
 * Base class for AI casters driven by a state machine that run one skill at a time. The running
 * skill is kept as attackObject. DoNormalAttack, DoBreakAttack and DoSkill create it and start its
 * animation. The animation-event handlers forward effect, damage, combo and slow-motion events to
 * its SkillAttackMO, and OnSkillEnd or FinishCurrentSkill clear it. The MonsterStateMachine is
 * created in OnStart, ticked in OnUpdate and switched on and off by EnableAI and StopAI.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Model.BaseFsm;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Controller;

namespace Bravebex.BattleSystem.Model.AI
{
    public class StateAIMO : BaseAIMO
    {
        public GameObject m_AutoSweepAttackPrefab;
        public GameObject m_AutoBreakAttackPrefab;

        /// <summary>
        /// Root object of the running skill, or null when none runs; most methods here read its
        /// SkillAttackMO component.
        /// </summary>
        [System.NonSerialized, HideInInspector]
        public GameObject attackObject;
        protected Animator animator;
        protected int m_SlowMotionID;

        [HideInInspector]
        public bool huntingToTargetPosition;

        [HideInInspector]
        public float m_lastBeAttackedTime = 0;
        /// <summary>
        /// m_silenceTime is lowered by frame time in OnUpdate and may go negative.
        /// </summary>
        [HideInInspector]
        public float m_silenceTime = 0;

        /// <summary>
        /// Stays null until OnStart runs.
        /// </summary>
        protected MonsterStateMachine stateMachine;

        /// <summary>
        /// Does nothing here; subclasses supply the repel behavior.
        /// </summary>
        public virtual void DoRepelEscape()
        {
        }

        public GameObject GetAttackObject()
        {
            return attackObject;
        }

        public void FinishCurrentSkill()
        {
            ATrace.LogWarning("----------StateAIMO:FinishCurrentSkill:" + attackObject);
            // Destroys the skill through its SkillAttackMO and drops the reference.
            if (attackObject != null)
            {
                SkillAttackMO attackObj = attackObject.GetComponent<SkillAttackMO>();
                attackObj.DestroySkill();
                attackObject = null;
            }
        }

        /// <summary>
        /// Returns true when nothing is running, or when the running skill accepts the attack; in
        /// that case DoInterruptStop runs before the skill is destroyed. Returns false and leaves
        /// the skill running when it refuses. Callers play the hit animation only on true.
        /// </summary>
        public bool InterruptCurrentSkill(SkillAttackMO attack)
        {
            ATrace.LogWarning("----------StateAIMO:InterruptCurrentSkill by :" + attack + "current attackObject:" + attackObject);
            if (attackObject != null)
            {
                SkillAttackMO attackObj = attackObject.GetComponent<SkillAttackMO>();
                if (attackObj.CanInterruptBySkill(attack))
                {
                    attackObj.DoInterruptStop();
                    FinishCurrentSkill();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void EnableAI(bool enterIdle = false)
        {
            ATrace.LogWarning("----------StateAIMO:EnableAI:" + enterIdle);
            // The null check covers only the enable step. With enterIdle true, the state machine
            // must already exist, which means OnStart has run. A caster in the duel state stays
            // there instead of going idle.
            if (stateMachine != null)
            {
                stateMachine.m_Enable = true;
            }
            if (enterIdle && stateMachine.GetCurrentState() != "DuelAttackedState")
            {
                FSMState<StateAIMO> state = stateMachine.GetState("IdleState");
                stateMachine.FinishChangeState(state);
            }
        }

        public void StopAI()
        {
            if (stateMachine != null)
            {
                stateMachine.m_Enable = false;
            }
        }

        /// <summary>
        /// No dust is emitted while a crash-pre-duel skill runs; other running skills fall through
        /// to the base rule.
        /// </summary>
        protected override bool CanEmitDust()
        {
            if (attackObject != null)
            {
                if (attackObject.GetComponent<CrashPreDuelAttackMO>() != null)
                    return false;

                if (attackObject.GetComponents<DuelAttackMO>() != null)
                {
                    return base.CanEmitDust();
                }
                if (attackObject.GetComponents<NormalAttackMO>() != null)
                {
                    return base.CanEmitDust();
                }
                return false;
            }
            return base.CanEmitDust();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The state machine and animator are created here, and the animator's Speed parameter
            // starts at 1.
            stateMachine = new MonsterStateMachine(this);
            animator = this.GetComponentInChildren<Animator>();
            animator.SetFloat("Speed", 1f);
            fastbody.Kinematic = false;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            stateMachine.Update();
            m_silenceTime -= Time.deltaTime;
        }

        protected override void OnMove()
        {
            base.OnMove();
        }

        /// <summary>
        /// Returns a random index among skills that are off cooldown and in range of caster. If
        /// none qualifies, it returns -1 when any off-cooldown skill reported no target or a far
        /// target, and -2 otherwise. Example: skill 0 cooling down, skill 1 far and skill 2 in
        /// range gives 2; with skill 2 also far, it gives -1.
        /// </summary>
        public virtual int SelectSpecialSkill(SkillCasterMO caster)
        {
            int rs = -2;
            List<int> availables = new List<int>();

            for (int i = 0; i < skillValueObject.m_Skills.Count; ++i)
            {
                float remain = m_CoolDownTable.GetCurCountDown(i);
                if (remain > 0)
                    continue;

                GameObject gameObject = skillValueObject.m_Skills[i];
                SkillAttackMO attackObject = gameObject.GetComponent<SkillAttackMO>();
                SkillAttackMO.PositionSide side;
                // When the target is out of range, InRange reports through side where the target
                // lies.
                if (attackObject.InRange(caster, out side))
                {
                    availables.Add(i);
                }
                else if (side == SkillAttackMO.PositionSide.PS_NO_TARGET || side == SkillAttackMO.PositionSide.PS_FAR_AWAY)
                {
                    rs = -1;
                }
            }

            if (availables.Count > 0)
            {
                int rand = Random.Range(0, availables.Count) % availables.Count;
                return availables[rand];
            }
            return rs;
        }

        private SkillAttackMO CreateSkillFromTemplatePrfab(GameObject prefab)
        {
            // A parented template spawns at its own world pose, otherwise at this caster's pose;
            // the skill component may sit on a child of the spawned object.
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;
            if (prefab.transform.parent != null)
            {
                pos = prefab.transform.position;
                rot = prefab.transform.rotation;
            }
            GameObject skillObject = PoolSpawner.Spawn(prefab, pos, rot);
            SkillAttackMO newSkillObject = skillObject.GetComponentInChildren<SkillAttackMO>();
            return newSkillObject;
        }
        
        // 进行逼近行为，使用这个
        public SkillAttackMO DoNormalAttack()
        {
            ATrace.LogWarning("------------StateAIMO:DoNormalAttack");
            // Unlike DoSkill, this path neither stops the body nor starts a cooldown.
            SkillAttackMO attackObject = CreateSkillFromTemplatePrfab(m_AutoSweepAttackPrefab);
            attackObject.ValueObject.m_Caster = this;
            this.attackObject = attackObject.gameObject;

            animController.TriggerSkillAnimation(this, attackObject);

            return attackObject;
        }
        
        // 开大招，使用这个
        public SkillAttackMO DoBreakAttack()
        {
            ATrace.LogWarning("------------StateAIMO:DoBreakAttack");
            // Same flow as DoNormalAttack with the break prefab; AutoSmallJetAttackMO calls this
            // on a PKBossAIMO caster when its jet ends uninterrupted.
            SkillAttackMO attackObject = CreateSkillFromTemplatePrfab(m_AutoBreakAttackPrefab);
            attackObject.ValueObject.m_Caster = this;
            this.attackObject = attackObject.gameObject;

            animController.TriggerSkillAnimation(this, attackObject);

            return attackObject;
        }

        public virtual SkillAttackMO DoSkill(int id)
        {
            ATrace.Log("------------StateAIMO: DoSkill()" + id, "AI");
            //停止移动
            if (Mathf.Abs(fastbody.velocity.x) > 0.1f || Mathf.Abs(fastbody.velocity.y) > 0.1f)
            {
                fastbody.velocity = Vector2.zero;
            }
            // The cast skill becomes attackObject, then its animation starts and skill id goes on
            // cooldown.
            SkillAttackMO attackObject = CastSkill(id);
            this.attackObject = attackObject.gameObject;
            
            animController.TriggerSkillAnimation(this, attackObject);

            m_CoolDownTable.Trigger(id);

            // These are exact-type checks: only AutoShockAttackMO and AutoSmallJetAttackMO switch
            // the PK UI into duel mode, and OnSkillEnd switches it back for the same two types.
            if (attackObject.GetType() == typeof(AutoShockAttackMO) || attackObject.GetType() == typeof(AutoSmallJetAttackMO) )
            {
                PKControlUIManager pkUI = UIInterface.Instance as PKControlUIManager;
                pkUI.SetDuelMode(true);
            }

            return attackObject;
        }

        // INTERFACES
        public override void OnSkillEnd(SkillAttackMO skillObject)
        {
            // Clears the running skill and stops any slow motion that OnSlowMotion started; an ID
            // of 0 means none is active.
            base.OnSkillEnd(skillObject);

            attackObject = null;
            if (m_SlowMotionID > 0)
            {
                SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
                m_SlowMotionID = 0;
            }

            if (skillObject.GetType() == typeof(AutoShockAttackMO) || skillObject.GetType() == typeof(AutoSmallJetAttackMO) )
            {
                PKControlUIManager pkUI = UIInterface.Instance as PKControlUIManager;
                pkUI.SetDuelMode(false);
            }
        }

        public override void OnSlowMotion(AnimationEvent e)
        {
            // Break skills run their own slow motion. For any other skill, the scene slow motion
            // starts with that skill's value-object settings, and its ID is kept so OnSkillEnd can
            // stop it.
            if (attackObject != null)
            {
                AutoBreakAttackMO attackObj = attackObject.GetComponent<AutoBreakAttackMO>();
                if (attackObj != null)
                {
                    attackObj.TriggerSlowMotion();
                }
                else
                {
                    SkillAttackVO skillVo = attackObject.GetComponent<SkillAttackVO>();
                    m_SlowMotionID = SceneManager.Instance.StartSlowMotion(skillVo.m_SlowMotionDuration, skillVo.m_SlowMotionScale);
                }
            }
        }

        /// <summary>
        /// OnPlayEffect, OnDamage and OnAttack pass the event's data to the running skill; the
        /// first two also run the base handler, even when no skill runs.
        /// </summary>
        public override void OnPlayEffect(AnimationEvent e)
        {
            if (attackObject != null)
            {
                SkillAttackMO attackObj = attackObject.GetComponent<SkillAttackMO>();
                attackObj.PlayEffect(e.intParameter);
            }
            base.OnPlayEffect(e);
        }

        public override void OnDamage(AnimationEvent e)
        {
            if (attackObject != null)
            {
                SkillAttackMO attackObj = attackObject.GetComponent<SkillAttackMO>();
                attackObj.OnDamage(e.intParameter);
            }
            base.OnDamage(e);
        }

        public override void OnAttack(AnimationEvent e)
        {
            if (attackObject != null)
            {
                SkillAttackMO attackObj = attackObject.GetComponent<SkillAttackMO>();
                attackObj.OnComboAttackEvent(e);
            }
        }
    }
}
