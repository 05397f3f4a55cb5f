/*
 * A wave projectile that flies out from its caster, is pulled back and drags targets along.
 * OnStart picks a random initial velocity and starts the particles. Each OnUpdate steers the wave
 * toward the caster and despawns it on return or timeout. While pushing, it runs the base sweep
 * update and drags every recorded target toward itself. Once the wave heads left past
 * m_StopPushPosition, it ends the attack, pushes a last time and stops pushing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Controller;

namespace Bravebex.BattleSystem.Model
{
    [RequireComponent(typeof(WaveAttackVO))]
    public class AutoWaveAttackMO : SweepAttackMO
    {
        WaveAttackVO vo;

        Vector2 m_Vel;
        bool m_IsStopPushing;

        PSController m_PS = new PSController();

        /// <summary>
        /// Targets stay in this list until the next start, so a caught target keeps being dragged
        /// while alive, even after leaving the attack area.
        /// </summary>
        List<SkillCasterMO> hitTargets = new List<SkillCasterMO>();
        // Use this for initialization
        protected override void OnStart()
        {
            vo = ValueObject as WaveAttackVO;

            Vector2 vel = new Vector2(
                UnityEngine.Random.Range(vo.m_InitialSpeedMin.x, vo.m_InitialSpeedMax.x),
                UnityEngine.Random.Range(vo.m_InitialSpeedMin.y, vo.m_InitialSpeedMax.y));
            m_Vel = vel;
            m_IsStopPushing = false;

            m_PS.Initialize(gameObject, true);
            m_PS.Play();

            hitTargets.Clear();

            base.OnStart();
        }

        // Update is called once per frame
        protected override void OnUpdate()
        {
            Vector2 targetPos = vo.m_Caster.transform.position;
            Vector2 curPos = transform.position;

            Vector2 delta = targetPos - curPos;

            float distance = delta.magnitude;

            float curTime = Time.time - m_StartTime;
            // Despawns once the wave is within the threshold distance after its first second, or
            // once the maximum duration passes.
            if (curTime > 1 && distance < vo.m_ThresholdDistance || curTime > vo.m_MaxDuration)
            {
                PoolSpawner.DeSpawn(gameObject);
                return;
            }
            // The pull grows with elapsed time and m_Vel never changes. Example: with m_Vel (5,
            // 0), the caster 4 units to the left, a force of 3 and 2 s elapsed, vel is (5 - 6, 0)
            // = (-1, 0). The 0.1 floor avoids dividing by zero at the caster.
            Vector2 vel = m_Vel + delta / Mathf.Max(distance, 0.1f) * vo.m_AttrackForce * curTime;

            if (!m_IsStopPushing && vel.x < 0 && transform.position.x < vo.m_StopPushPosition)
            {
                OnEnd();
                m_IsStopPushing = true;
                //while reach the mid point, push all target.
                TryPushHitTarget();
            }

            curPos += vel * Time.deltaTime;

            transform.position = new Vector3(curPos.x, curPos.y, transform.position.z);

            if (!m_IsStopPushing)
            {
                base.OnUpdate();
                TryPushHitTarget();
            }

        }

        void TryPushHitTarget()
        {
            Bounds b = Utilities.TransformBounds(transform, vo.m_AttackArea);
            int num = FastPhysics.Instance.OverlapAreaNonAlloc(b.min, b.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
            for (int i = 0; i < num; ++i)
            {
                FastBody body = Utilities.CachedFastbodies[i];
                SkillCasterMO caster = body.gameObject.GetComponent<SkillCasterMO>();
                if (caster != null && caster.IsAlived() && !hitTargets.Contains(caster))
                    hitTargets.Add(caster);
            }

            for (int i = 0; i < hitTargets.Count; ++i)
            {
                SkillCasterMO caster = hitTargets[i];
                if (caster.IsAlived())
                {
                    Vector3 targetPos = caster.transform.position;
                    float x = transform.position.x;
                    // Each frame closes five times the frame time of the gap: with the wave at x
                    // 10, a target at 8 and a 0.02 s frame, the target moves to 8.2.
                    float delta = (x - targetPos.x) * Time.deltaTime * 5;
                    targetPos.x += delta;
                    caster.fastbody.position = targetPos;
                }
            }
        }
    }
}
