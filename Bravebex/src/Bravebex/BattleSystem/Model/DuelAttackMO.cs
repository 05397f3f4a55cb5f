/*
 * Duel attack derived from the break attack, but with its own start, update and effect handling.
 * OnStart skips BreakAttackMO's grading and instead calls OnSkillStart and locks targets; those
 * locked targets receive OnAttackEnd when the skill ends. Each combo spawns its effect from a pool
 * at the prefab's own position, with an optional random rotation for combos 0 and 1. Damage goes
 * to living casters inside the VO's attack area.
 */
using System;
using UnityEngine;
using Bravebex.BattleSystem.Data;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Model
{
    public class DuelAttackMO : BreakAttackMO
    {
        DuelAttackVO vo;
        GameObject m_BindEffect;
        List<SkillCasterMO> lst;
        
        public DuelAttackMO()
        {
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Read once at awake; OnStart then assigns it as the ValueObject.
            this.vo = GetComponent<DuelAttackVO>();
        }

        protected override void OnStart()
        {
            this.ValueObject = vo;

            // Combo 0's effect is kept as the bind effect that StopAllEffect hides.
            this.m_BindEffect = vo.m_ComboParams[0].Effect;
            OnSkillStart();
            // Locked targets are kept for OnEnd, which loops over this list.
            lst = LockTarget();

            vo.StopAllEffects();
        }

        protected override void OnUpdate()
        {
            // Following the caster is optional per VO and is skipped when there is no caster.
            if (vo.m_FollowCaster && vo.m_Caster != null)
            {
                transform.position = vo.m_Caster.transform.position;
            }
        }

        protected override void OnEnd()
        {
            for (int i = 0; i < lst.Count; i++)
            {
                lst[i].OnAttackEnd(this);
            }
            base.OnEnd();
        }

        public override void PlayEffect(int combo)
        {
            vo.StopAllEffects();

            GameObject effect = vo.m_ComboParams[combo].Effect;
            Vector3 prefabPosition = effect.transform.position;
            Quaternion prefabRotation = effect.transform.rotation;

            // Rotation lerps between the first two Euler angles at a random fraction, so (0,0,0)
            // and (0,0,90) at 0.5 give (0,0,45); a non-empty array needs at least two entries.
            if (combo == 0 && vo.randomRot0.Length > 0)
            {
                float f = UnityEngine.Random.Range(0f, 1f);
                Vector3 res = Vector3.Lerp(vo.randomRot0[0], vo.randomRot0[1], f);
                prefabRotation = Quaternion.Euler(res);
            }
            else
            if (combo == 1 && vo.randomRot1.Length > 0)
            {
                float f = UnityEngine.Random.Range(0f, 1f);
                Vector3 res = Vector3.Lerp(vo.randomRot1[0], vo.randomRot1[1], f);
                prefabRotation = Quaternion.Euler(res);
            }

            // Position and rotation come from the prefab's transform, not from this skill's.
            GameObject obj = PoolSpawner.Spawn(effect, prefabPosition, prefabRotation);
            obj.SetActive(true);
        }

        public void StopAllEffect()
        {
            if (m_BindEffect != null)
            {
                m_BindEffect.SetActive(false);
            }
        }

        public override void OnDamage(int combo)
        {
            // The area is placed by this skill's transform; the combo argument is not used.
            Bounds bounds = Utilities.TransformBounds(base.transform, vo.m_AttackArea);
            int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max, Utilities.CachedFastbodies, vo.m_Caster.m_TargetLayer);
            for (int i = 0; i < count; ++i)
            {
                FastBody body = Utilities.CachedFastbodies[i];
                SkillCasterMO target = body.GetComponent<SkillCasterMO>();
                if (target.IsAlived())
                {
                    target.OnDamage(this);
                }
            }
        }

        public override void TriggerDamageCal()
        {
            OnDamage(0);
            // After each triggered damage, the VO's angle is advanced for the next one.
            vo.IncreaseAngle();
        }
    }
}
