/*
 * Runs the big jet dash as a sweep attack with three timed phases: acceleration, cruise and
 * deceleration, each lasting the VO's matching time. OnStart applies a magnet buff for the whole
 * dash plus extra time, sets the caster's target x to its spawn x plus an offset, starts the start
 * and loop effects, hides the game UI, turns off slow motion and disables the thorn attack for
 * 2.5. OnUpdate ramps SceneManager's global speed from 1 toward the VO maximum and back. Entering
 * deceleration fires a one-time last attack over a separate area, after which normal sweep hits
 * stop. OnEnd restores speed, UI, slow motion and thorn attack if the caster is alive.
 */
using System;
using UnityEngine;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
    public class BigJetAttackMO : SweepAttackMO
    {
        /// <summary>
        /// Assigned in OnStart from the BigJetAttackVO on the same object.
        /// </summary>
        [NonSerialized]
        private BigJetAttackVO vo;

        /// <summary>
        /// Seconds since start, advanced by scaled frame time after each update has chosen its
        /// phase.
        /// </summary>
        private float m_LifeTime;
        /// <summary>
        /// Guards the start of deceleration so the last attack, the effects and the invincible buff
        /// fire once.
        /// </summary>
        private bool m_TriggerEnd;
        private bool m_IsLastAttack;

        private PSController m_StartPS = new PSController();
        private PSController m_LoopPS = new PSController();
        private PSController m_EndPS = new PSController();

        public BigJetAttackMO()
        {
        }

        public bool IsLastAttack()
        {
            return m_IsLastAttack;
        }

        public override Vector2 GetPushBackSpeed()
        {
            // After the last attack, the VO's last-attack push speed replaces the sweep's.
            if (m_IsLastAttack)
            {
                return vo.m_LastAttackPushSpeed;
            }
            return base.GetPushBackSpeed();
        }

        public float RemainedTime()
        {
            // Time left until deceleration starts, not until the dash ends: with acceleration 0.5,
            // duration 2 and life 1 it gives 1.5, and it turns negative during deceleration.
            return vo.m_AccelarateTime + vo.m_DurationTime - m_LifeTime;
        }

        protected override void OnStart()
        {
            vo = GetComponent<BigJetAttackVO>();

            this.ValueObject = vo;

            m_LifeTime = 0;
            m_TriggerEnd = false;
            m_IsLastAttack = false;

            // Total dash length; the magnet buff lasts this plus m_MagnetTimeAfterDashed.
            float allTime = vo.m_AccelarateTime + vo.m_DurationTime + vo.m_DecelerateTime;

            // 添加吸附buff
            vo.m_Caster.GetBuffPool().NewBuff(vo.m_MagnetBuff, "DashMagnet", false, allTime + vo.m_MagnetTimeAfterDashed);

            // The caster is cast to HostCharacter to reach its target position and spawn point.
            HostCharacter host = vo.m_Caster as HostCharacter;

            Vector3 target = host.m_TargetPos;
            target.x = host.dataVO.m_SpawnPos.x + vo.m_OffsetX;
            host.m_TargetPos = target;

            m_StartPS.Initialize(vo.m_StartEffect);
            m_StartPS.Play();

            m_LoopPS.Initialize(vo.m_LoopEffect);
            m_LoopPS.Play();

            m_EndPS.Initialize(vo.m_EndEffect);
            // The end effect is initialized now but kept stopped until deceleration.
            m_EndPS.Stop();

            UIInterface.Instance.EnableGameUI(false);

            SceneManager.Instance.EnableSlowMotion(false);

            HostCharacter.Instance.m_ThornAttack.Disable(2.5f);

            base.OnStart();
        }

        protected override void OnUpdate()
        {
            float t = 0;

            if (m_LifeTime <= vo.m_AccelarateTime) // 加速阶段
            {
                // Acceleration progress from 0 to 1; the 0.001 floor avoids dividing by zero when
                // the acceleration time is zero.
                t = m_LifeTime / Mathf.Max(vo.m_AccelarateTime, 0.001f);

                if (vo.m_Suduxian != null) vo.m_Suduxian.FadeIn(vo.m_AccelarateTime);

                if (vo.m_SoundLoop != null) vo.m_SoundLoop.Play();
            }
            else if (m_LifeTime < vo.m_AccelarateTime + vo.m_DurationTime) // 巡航阶段
            {
                t = 1;
            }
            else if (m_LifeTime < vo.m_AccelarateTime + vo.m_DurationTime + vo.m_DecelerateTime) // 减速阶段
            {
                // Falls from 1 to 0 across deceleration: with acceleration 0.5, duration 2,
                // deceleration 1 and life 3.0 it gives 1 - 0.5/1 = 0.5.
                t = 1 - (m_LifeTime - (vo.m_AccelarateTime + vo.m_DurationTime)) / Mathf.Max(vo.m_DecelerateTime, 0.001f);

                if (!m_TriggerEnd)
                {
                    if (vo.m_Suduxian != null) vo.m_Suduxian.FadeOut(vo.m_DecelerateTime);

                    if (vo.m_SoundLoop != null) vo.m_SoundLoop.Stop();

                    vo.m_Caster.GetBuffPool().NewBuff(vo.m_InvincibleBuff, "DashInvincible", false, vo.m_InvincibleTimeAfterDashed);

                    m_LoopPS.Stop();
                    m_EndPS.Play();

                    // 最后攻击
                    LastAttack();

                    m_TriggerEnd = true;
                }
            }
            else
            {
                // Past all three phases the attack goes back to its pool and skips the speed
                // update; OnEnd sets the global speed back to 1 only when the caster is alive.
                poolable.DeSpawn();
                return;
            }

            // Advanced after the phase test, so the first update always runs in acceleration with
            // life 0.
            m_LifeTime += Time.deltaTime;

            // t = 0 gives speed 1 and t = 1 gives m_MaxGlobalSpeed; Mathf.Lerp clamps t to 0..1.
            SceneManager.Instance.m_GlobalSpeed = Mathf.Lerp(1, vo.m_MaxGlobalSpeed, t);

            // Normal sweep hits run only until the last attack has fired.
            if (!m_TriggerEnd)
            {
                base.OnUpdate();
            }
        }

        protected override void OnEditorDraw()
        {
            Gizmos.color = Color.magenta;
            // Draws the last-attack area in magenta, transformed the same way LastAttack
            // transforms it.
            Bounds bounds = Utilities.TransformBounds(transform, vo.m_LastAttackArea);
            Gizmos.DrawWireCube(bounds.center, bounds.size);

            base.OnEditorDraw();
        }

        protected override void OnEnd()
        {
            var attacker = vo.m_Caster;
            // Restoration is skipped when the caster is dead; only stopping the loop sound runs
            // then.
            if (attacker.IsAlived())
            {
                var host = attacker as HostCharacter;
                host.ResetTargetPos();

                SceneManager.Instance.m_GlobalSpeed = 1;

                UIInterface.Instance.EnableGameUI(true);

                SceneManager.Instance.EnableSlowMotion(true);

                HostCharacter.Instance.m_ThornAttack.Disable(0);
            }
            if (vo.m_SoundLoop != null) vo.m_SoundLoop.Stop();

            base.OnEnd();
        }

        private void LastAttack()
        {
            // Set first, so GetPushBackSpeed already returns the last-attack value while the
            // targets below are hit.
            m_IsLastAttack = true;

            Bounds bounds = Utilities.TransformBounds(transform, vo.m_LastAttackArea);
            // Results land in the shared Utilities.CachedFastbodies buffer, and only the first
            // count entries belong to this query.
            int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
            for (int i = 0; i < count; ++i)
            {
                FastBody body = Utilities.CachedFastbodies[i];
                SkillCasterMO target = body.GetComponent<SkillCasterMO>();
                if (target != null && target.IsAlived())
                {
                    // A target already in m_Targets only has its hit time refreshed, so each
                    // target is listed once.
                    Target info = FindTarget(target);
                    if (info == null)
                    {
                        info = new Target();
                        info.target = target;
                        info.last_hit_time = Time.time;

                        m_Targets.Add(info);
                    }
                    else
                    {
                        info.last_hit_time = Time.time;
                    }
                    target.OnGetAttack(this);
                }

            }
        }
    }
}
