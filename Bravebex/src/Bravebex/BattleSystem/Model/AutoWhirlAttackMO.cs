/*
 * Drives a whirl attack that first drags its caster forward along a speed curve, then travels on
 * its own and keeps pulling every living target it has touched toward its own x position. OnStart
 * resets the particle effect, the hit list and the launch flag. OnUpdate then runs the launch
 * phase until m_LaunchTime and the free-flight phase until m_DurationTime, and despawns the object
 * after that. The launch phase turns the game UI and slow motion off on every frame. The first
 * free-flight frame turns them back on, or OnEnd does if the launch never completed and the caster
 * is alive.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
    public class AutoWhirlAttackMO : SweepAttackMO
    {
        WhirlAttackVO vo;
        PSController m_PS = new PSController();

        /// <summary>
        /// Set on the first free-flight frame so the UI and slow motion are switched back on only
        /// once; OnEnd reads it to know whether that still has to happen.
        /// </summary>
        bool m_Launched = false;

        /// <summary>
        /// Targets collected by TryPushHitTarget; entries are added but not removed until the next
        /// OnStart, so a target keeps being pulled after it leaves the attack area.
        /// </summary>
        List<SkillCasterMO> hitTargets = new List<SkillCasterMO>();
        public AutoWhirlAttackMO()
        {
   		}

        protected override void OnStart()
        {
            vo = ValueObject as WhirlAttackVO;
            m_PS.Initialize(this.gameObject, true);
            m_PS.Play();

            // Cleared on every start so a reused object does not keep pulling targets from an
            // earlier cast.
            hitTargets.Clear();

            m_Launched = false;

            base.OnStart();
        }

        protected override void OnUpdate()
        {
            // The despawn check runs first, so nothing below moves or pushes on the frame the
            // duration is exceeded.
            if (Time.time - m_StartTime > vo.m_DurationTime)
            {
                poolable.DeSpawn();
                return;
            }
            if(m_PS.IsPlaying() && Time.time - m_StartTime > vo.m_EffectDurationTime)
            {
                m_PS.Stop();
            }

            if (Time.time - m_StartTime < vo.m_LaunchTime)
            {
                // Launch
                float ratio = (Time.time - m_StartTime) / vo.m_LaunchTime;

                // Per-frame displacement is the curve value at the 0..1 launch ratio, times the
                // scale, times deltaTime. It is added to the caster's body, and the whirl then
                // snaps to the caster.
                float moveSpeed = vo.m_MoveSpeedCurve.Evaluate(ratio) * vo.m_MoveSpeedScale * UnityEngine.Time.deltaTime;
                vo.m_Caster.fastbody.position += new Vector2(moveSpeed, 0);
                transform.position = vo.m_Caster.transform.position;

				UIInterface.Instance.EnableGameUI(false);
				SceneManager.Instance.EnableSlowMotion(false);
            }
            else
            {
                Vector3 movement = transform.position;

                // Launch Speed
                float levelGroundSpeed = SceneManager.Instance.m_SceneLevel.GroundLayerSpeed();
                // Share of the ground speed that comes from global speed above 1: with
                // m_GlobalSpeed 2 and ground speed 3 this is (2-1)*3/2 = 1.5, and at a global
                // speed of 1 it is 0, so nothing is subtracted below.
                float globalSpeedScale = (SceneManager.Instance.m_GlobalSpeed - 1.0f) * levelGroundSpeed / SceneManager.Instance.m_GlobalSpeed;
                float globalSpeed = Utilities.CalcuateLayerVelocity(globalSpeedScale, 0) * vo.m_GlobalSpeedFactor;

                float elapsedTime = Time.time - m_StartTime - vo.m_LaunchTime;
                float overallTime = (vo.m_DurationTime - vo.m_LaunchTime);

                float ratio = elapsedTime / overallTime;
                float speed = vo.m_LaunchSpeedCurve.Evaluate(ratio) * vo.m_LaunchSpeedScale - globalSpeed;
                // Stops leftward drift once the whirl is already left of m_MinPosX; rightward
                // speed is never clamped.
                if (speed < 0 && movement.x < vo.m_MinPosX)
                    speed = 0;

                movement.x += speed * UnityEngine.Time.deltaTime;
                transform.position = movement;

                if (!m_Launched)
                {
					UIInterface.Instance.EnableGameUI(true);
					SceneManager.Instance.EnableSlowMotion(true);

                    m_Launched = true;
                }
            }

            base.OnUpdate();

            TryPushHitTarget();
        }

        protected override void OnEnd()
        {
            if (!m_Launched && vo.m_Caster.IsAlived())
            {
				UIInterface.Instance.EnableGameUI(true);
				SceneManager.Instance.EnableSlowMotion(true);
            }

            base.OnEnd();
        }

        private void TryPushHitTarget ()
        {
            Bounds areaWorldBounds = Utilities.TransformBounds(this.transform, vo.m_AttackArea);

            // Fills the shared Utilities.CachedFastbodies buffer; only the first num entries
            // belong to this query.
            int num = FastPhysics.Instance.OverlapAreaNonAlloc(areaWorldBounds.min, areaWorldBounds.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
            for (int i = 0; i < num; i++)
            {
                FastBody fb = Utilities.CachedFastbodies[i];
                SkillCasterMO caster = fb.GetComponent<SkillCasterMO>();
                if (caster != null && caster.IsAlived() && !hitTargets.Contains(caster))
                    hitTargets.Add(caster);
            }

            for (int i = 0; i < hitTargets.Count; i++)
            {
                SkillCasterMO caster = hitTargets[i];
                if (caster.IsAlived())
                {
                    Vector3 pos = caster.transform.position;
                    float myPos = this.transform.position.x;
                    // Moves the target 5 * deltaTime of the gap toward the whirl each frame: a gap
                    // of 2 at deltaTime 0.02 moves it 0.2, so the pull weakens as the target
                    // nears.
                    float pushSpeed = (myPos - pos.x) * Time.deltaTime * 5;
                    pos.x += pushSpeed;

                    caster.fastbody.position = pos;
                }
            }
        }
    }
}
