/*
 * Boss charge that comes before a duel. After PlayEffect, each update moves the skill and caster
 * toward smaller x, at a speed derived from the ground layer speed, while the caster is alive and
 * grounded. The first living target within m_HurtRadius is hit and the skill goes back to its
 * pool. Reaching m_EndPosition_X instead deals an area hit, plays the caster's repel animation and
 * despawns. Any skill other than an exact SweepAttackMO interrupts the charge, stopping movement
 * and destroying the skill after 0.3 s.
 */
using UnityEngine;
using Bravebex.BattleSystem.Data;
using System;
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model
{
    /// <summary>
    /// 以SkillCaster为中心， minRadius, maxRadius间隔为CrashPreDuelAttack的可释放搜索范围
    /// </summary>
    public class CrashPreDuelAttackMO : ThornAttackMO
    {
        [NonSerialized]
        [HideInInspector]
        public CrashPreDuelAttackVO vo;
        
        StateAIMO hostAIObject;
        /// <summary>
        /// Off until PlayEffect; OnUpdate does nothing while it is false, so starting alone does
        /// not move the skill.
        /// </summary>
        bool bTickMovingNow = false;

        PSController m_StartPS = new PSController();

		public CrashPreDuelAttackMO()
		{
		}

		public override bool InRange(SkillCasterMO caster, out PositionSide relativePos)
		{
			// vo is loaded here if it is still null, so range checks work without OnAwake having
			// assigned it.
			if (vo == null)
			{
				vo = GetComponent<CrashPreDuelAttackVO>();
			}
			return InSkillCasterRange(caster, vo.m_MiniCastRadius, vo.m_MaxCastRadius, out relativePos);
		}

		protected override void OnAwake()
		{
			base.OnAwake();
            this.vo = this.ValueObject as CrashPreDuelAttackVO;

            hostAIObject = vo.m_Caster as StateAIMO;

            // Particle control is bound to this skill's own object.
            m_StartPS.Initialize(this.gameObject);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Effects are stopped on start and only shown by PlayEffect.
            m_StartPS.Stop();

            vo.m_BindEffect.SetActive(false);
            bTickMovingNow = false;
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        public override void PlayEffect(int combo)
        {
            m_StartPS.Play();

            vo.m_BindEffect.SetActive(true);
            bTickMovingNow = true;
        }

        protected override void OnUpdate()
        {
            if (bTickMovingNow)
            {
                CalPos();
                CalHurt();
            }
        }
        
        private void CalPos()
        {
            if (vo.m_Caster.IsAlived() && vo.m_Caster.IsGrounded())
            {
                // Speed comes from the ground layer speed and m_AttackMove through
                // CalcuateLayerDelta and is subtracted from x.
                float speed = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), vo.m_AttackMove);
                transform.position += new Vector3(-speed, 0);

                // The caster's physics body is pinned to the skill, so the skill drives the
                // caster's position.
                vo.m_Caster.fastbody.position = transform.position;

                if ( transform.position.x < vo.m_EndPosition_X )
                {
                    TakeEffectToTarget(vo.m_HurtRadius);
                    PlayRepelAction();
                    poolable.DeSpawn();
                }
            }
        }

        private void CalHurt()
        {
            // Stops at the first living target: it is hit once and the skill despawns.
            int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, vo.m_HurtRadius, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
            for (int i = 0; i < count; ++i)
            {
                FastBody fb = Utilities.CachedFastbodies[i];
                SkillCasterMO sb = fb.GetComponent<SkillCasterMO>();
                if (sb == null || !sb.IsAlived()) continue;

                sb.OnGetAttack(this);
                poolable.DeSpawn();
                break;
            }
        }

        private void PlayRepelAction()
        {
            hostAIObject.animController.TriggerBeAttackedAnimation(vo.m_Caster, this);
        }

        public override bool CanInterruptBySkill(SkillAttackMO skillOpt)
        {
            // Exact type test, so subclasses of SweepAttackMO do interrupt.
            if(skillOpt.GetType() != typeof(SweepAttackMO))
            {
                Invoke("DestroySkill", 0.3f);

                this.bTickMovingNow = false;

                ATrace.LogWarning("CrashPreDuelAttackMO : interrupt by skill " + skillOpt);
                return true;
            }
            return false;
        }
    }
}
