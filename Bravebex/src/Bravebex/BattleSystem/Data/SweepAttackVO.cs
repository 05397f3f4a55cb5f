/*
 * Sweep attack settings with optional per-combo parameters. When m_ComboParams is non-empty, a
 * combo index picks a ComboParam that scales damage and sets the cooldown, push-back, camera
 * shake, slow motion, effect and sound. Damage getters use the index from SetCurrentCombo; the
 * other methods take it as an argument. When the list is empty, base values are used and most
 * effect calls do nothing, though GetCameraShake and Shake index the list unchecked. The class
 * also computes shield absorption, may spawn a secondary trigger attack at a hit point, and passes
 * m_HitAngle to the caster's IncreaseAngle.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Data
{
    public class SweepAttackVO : SkillAttackVO
    {
        /// <summary>
        /// Wrapper around one hit effect object; each ComboParam's Hit must be non-null, because
        /// PlayEffects and StopAllEffects read Hit.Effect without checking it.
        /// </summary>
        [System.Serializable]
        public class HitEffect
        {
            public GameObject Effect;
        }
        
        /// <summary>
        /// One entry per combo step, with index 0 as the first step; DamageCoef multiplies both
        /// base and ratio damage, and ThornCooldownTime replaces the base cooldown.
        /// </summary>
        [System.Serializable]
        public class ComboParam
        {
            public float ThornCooldownTime;
            public GameObject Effect;
            public float SlowMotionDuration;
            public float SlowMotionScale;
            public float DamageCoef;
            public Vector3 ShakeCamera;
            public Vector2 PushBackSpeed;
            public SlowMotionOption SlowMotionTrigger;
            public AudioItem Sound;
            public HitEffect Hit;
        }

        public Bounds m_AttackArea = new Bounds(Vector3.zero, Vector3.one);
        public float m_DamageInterval = 100;
        public bool m_FollowCaster = false;
        public bool m_HitOnce;
        public bool m_CanHitAnger = true;
        public bool m_CanBeShield;
        public float m_HitEnergy;

        // 触发攻击，每个技能可以触发一个其他攻击
        public float m_TriggerAttackProbability = 0f;
        /// <summary>
        /// Minimum seconds between two spawned trigger attacks, measured with Time.time in
        /// TryTriggerAttack.
        /// </summary>
        public float m_TriggerAttackMinInterval;
        public float m_TriggerAttackDamageRatio = 0f;
        public Bravebex.BattleSystem.Model.SkillAttackMO m_TriggerAttack;
        public List<ComboParam> m_ComboParams;

        /// <summary>
        /// Index into m_ComboParams used by the damage getters; it is not range-checked, so
        /// SetCurrentCombo must receive an index below the list count whenever the list is
        /// non-empty.
        /// </summary>
        private int m_CurrentCombo = 0;
        /// <summary>
        /// Time.time of the last spawned trigger attack; because it starts at 0, the first trigger
        /// is allowed once Time.time reaches m_TriggerAttackMinInterval.
        /// </summary>
        private float m_LastTriggerAttackTime = 0;

        public void SetCurrentCombo(int combo)
        {
            m_CurrentCombo = combo;
        }

        public override float GetBaseDamage()
        {
            // Example: a base damage of 6 and a DamageCoef of 1.5 for the current combo give 9; an
            // empty list leaves 6.
            if(m_ComboParams.Count > 0)
            {
                return m_ComboParams[m_CurrentCombo].DamageCoef * base.GetBaseDamage();
            }
            else
            {
                return base.GetBaseDamage();
            }
        }

        public override float GetRatioDamage()
        {
            if(m_ComboParams.Count > 0)
            {
                return m_ComboParams[m_CurrentCombo].DamageCoef * base.GetRatioDamage();
            }
            else
            {
                return base.GetRatioDamage();
            }
        }

        /// <summary>
        /// Unlike the damage getters, this uses the index passed in rather than m_CurrentCombo.
        /// </summary>
        public override float GetThornCoolDownTime(int currentCombo)
        {
            if(m_ComboParams.Count > 0)
            {
                return m_ComboParams[currentCombo].ThornCooldownTime;
            }
            else
            {
                return ThornCooldownTime;
            }
        }

        /// <summary>
        /// Indexes m_ComboParams directly, so it needs a non-empty list and a valid index.
        /// </summary>
        public virtual Vector3 GetCameraShake(int currentCombo)
        {
            return m_ComboParams[currentCombo].ShakeCamera;
        }
        
        public virtual void Shake(int currentCombo)
        {
            Vector3 shake = GetCameraShake(currentCombo);
            RootCamera.Instance().Shake(shake.x, shake.y, shake.z);
        }
        
        /// <summary>
        /// Both Always and OnlyAfterHit start slow motion with the step's duration and scale; any
        /// other option does nothing here.
        /// </summary>
        public void TriggerSlowMotion(int currentCombo)
        {
            if(m_ComboParams.Count > 0)
            {
                ComboParam comboParam = m_ComboParams[currentCombo];
                if(comboParam.SlowMotionTrigger == SlowMotionOption.Always || comboParam.SlowMotionTrigger == SlowMotionOption.OnlyAfterHit)
                {
                    // 添加减速
                    SceneManager.Instance.StartSlowMotion(comboParam.SlowMotionDuration, comboParam.SlowMotionScale, false);
                }
            }
        }
        
        /// <summary>
        /// Hides every combo's effect and hit effect first so only the current step's effect is
        /// shown, then plays that step's sound and shakes the camera.
        /// </summary>
        public void PlayEffects(int currentCombo)
        {
            if(m_ComboParams.Count > 0)
            {
                for(int i = 0; i < m_ComboParams.Count; i++)
                {
                    if(m_ComboParams[i].Effect)
                    {
                        m_ComboParams[i].Effect.SetActive(false);
                    }
                    
                    if(m_ComboParams[i].Hit.Effect)
                    {
                        m_ComboParams[i].Hit.Effect.SetActive(false);
                    }
                }

                if(m_ComboParams[currentCombo].Effect)
                {
                    m_ComboParams[currentCombo].Effect.SetActive(true);
                }

                SoundManager.PlayOnce(m_ComboParams[currentCombo].Sound);
                
                Shake(currentCombo);
            }
        }

        public void StopAllEffects()
        {
            for (int i = 0; i < m_ComboParams.Count; i++)
            {
                if (m_ComboParams[i].Effect)
                {
                    m_ComboParams[i].Effect.SetActive(false);
                }

                if (m_ComboParams[i].Hit.Effect)
                {
                    m_ComboParams[i].Hit.Effect.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Returns the share of damage absorbed by shields. It is 0 when this attack can't be
        /// shielded or the caster is not grounded. Otherwise it is 1 minus the product of (1 -
        /// shield ratio) over the living casters. Example: two casters with ratios 0.5 and 0.2 give
        /// 1 - 0.5 × 0.8 = 0.6. With no living casters the product stays 1, so the result is 0.
        /// </summary>
        public float CalculateShieldDamageFactor(FastBody[] bodies, int count)
        {
            if(!m_CanBeShield || !m_Caster.IsGrounded())
            {
                return 0;
            }
            
            float ratio = 1;
            for(int i = 0; i < count; i++)
            {
                Bravebex.BattleSystem.Model.SkillCasterMO body = bodies[i].GetComponent<Bravebex.BattleSystem.Model.SkillCasterMO>();
                // Bodies without a SkillCasterMO, or not alive, are skipped and leave the ratio
                // unchanged.
                if(body == null || !body.IsAlived())
                {
                    continue;
                }
                
                ratio *= (1 - body.skillValueObject.GetShieldDamageRatio());
            }

            return 1 - ratio;
        }
        
        /// <summary>
        /// Moves the current combo's hit effect to the hit point and enables it; it stays on until
        /// PlayEffects or StopAllEffects turns it off.
        /// </summary>
        public void PlayHitVisualEffect(int currentCombo, Vector3 hit_pos)
        {
            if(m_ComboParams.Count > 0)
            {
                ComboParam comboParam = m_ComboParams[currentCombo];
                HitEffect hitEffect = comboParam.Hit;
                if(hitEffect.Effect)
                {
                    // 摆放特效位置
                    hitEffect.Effect.transform.position = hit_pos;
                    // 开启效果
                    hitEffect.Effect.SetActive(true);
                }
            }
        }

        public virtual Vector2 GetPushBackSpeed(int currentCombo)
        {
            if(m_ComboParams.Count > 0)
            {
                return m_ComboParams[currentCombo].PushBackSpeed;
            }
            else
            {
                return Vector2.zero;
            }
        }

        /// <summary>
        /// Does nothing without a trigger attack prefab. Otherwise it spawns one only when at least
        /// m_TriggerAttackMinInterval seconds have passed and a roll in 0..1 is below
        /// m_TriggerAttackProbability. A probability of 0 therefore never fires.
        /// </summary>
        public void TryTriggerAttack(Vector3 hit_pos)
        {
            if (m_TriggerAttack == null)
            {
                return;
            }

            if(Time.time - m_LastTriggerAttackTime >= m_TriggerAttackMinInterval && Random.Range(0f, 1f) < m_TriggerAttackProbability)
            {
                GameObject obj = PoolSpawner.Spawn(m_TriggerAttack.gameObject, hit_pos, Quaternion.identity, null);
                SkillAttackMO attackMO = obj.GetComponentInChildren<SkillAttackMO>();
                // The spawned attack takes m_TriggerAttackDamageRatio as its ratio damage and this
                // attack's caster as its owner.
                attackMO.ValueObject.m_RatioDamage = m_TriggerAttackDamageRatio;
                attackMO.ValueObject.m_Caster = m_Caster;

                // The interval timer restarts only when an attack is actually spawned.
                m_LastTriggerAttackTime = Time.time;
            }
        }

        public void IncreaseAngle()
        {
            if (m_CanHitAnger)
            {
                m_Caster.IncreaseAngle(m_Caster.skillValueObject.m_HitAngle);
            }
        }

        /// <summary>
        /// Draws the attack area in world space in yellow, then the base gizmos.
        /// </summary>
        override protected void OnEditorDraw()
        {
            Gizmos.color = Color.yellow;
            Bounds worldBound = Utilities.TransformBounds(transform, m_AttackArea);
            Gizmos.DrawWireCube(worldBound.center, worldBound.size);
            base.OnEditorDraw();
        }
    }
}
