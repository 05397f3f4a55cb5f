/*
 * Computes damage in two passes. The first builds the raw hit from the attack's value object,
 * caster stats, the element table, caster buffs, a critical roll and a random spread. The second
 * handles the target: a shield buff absorbs the whole hit, and otherwise the value is taken from
 * the target's current life, floored at zero. Calculate runs both passes, so calling it also
 * applies the damage.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;

namespace Bravebex.BattleSystem.Controller
{
    public class DamageCalF1 : DamageCalculator
    {
        protected int damageTimesAccumulate = 0;
        public float[] constDamageResultRatio = { 0.25f, 0.50f, 0.75f, 1.00f };

        public DamageResult Calculate(SkillAttackMO attack, SkillCasterMO target)
        {
            DamageResult attackResult = CalculateAttackDamage(attack, target);
            return CalculateTargetDamage(attackResult, attack, target);
        }

 
        protected virtual DamageResult CalculateAttackDamage(SkillAttackMO attackObj, SkillCasterMO target)
        {
            Data.SkillAttackVO valueObj = attackObj.ValueObject;
            DamageResult a = new DamageResult();

            // attack and skill
            float criticalProb = valueObj.m_CriticalProbability;
            // The stored ratio is a multiplier, so subtracting 1 gives the extra fraction: 1.5
            // becomes 0.5, and values under 1 become 0.
            float criticalRatio = Mathf.Max(0.0f, valueObj.m_CriticalDamageRatio - 1);
            a.type = DamageResultType.eNormal;
            a.color = valueObj.m_DamageTextColor;
            float bonusExtraDamage = 0;
            // Stays 0 without a caster, so only base damage then counts.
            float attackLevelRatio = 0; 
            // caster
            SkillCasterMO caster = valueObj.m_Caster;
            if (caster != null)
            {
				BuffPool pool = valueObj.m_Caster.GetBuffPool();
                // Caster base attack scaled by caster ratio over target ratio, e.g. 10 * 1.2 / 0.8
                // = 15.
                attackLevelRatio = caster.m_BattleData.BaseAttack * caster.skillValueObject.A_atkRation / target.skillValueObject.A_atkRation;
                bonusExtraDamage += SceneManager.Instance.GetElementDamageData((int)caster.m_BattleData.Elements, (int)target.m_BattleData.Elements);
                if (pool != null)
                {
                    DamageBuffData damageBuff = pool.Buff.Damage;
                    bonusExtraDamage += damageBuff.ExtraBaseDamageRatio;
                    criticalProb += damageBuff.ExtraCriticalProbability;
                    criticalRatio += damageBuff.ExtraCriticalDamageRatio;
                    // Type tests are exact, so subclasses get no per-skill bonus.
                    if (attackObj.GetType() == typeof(SweepAttackMO))
                        bonusExtraDamage += damageBuff.ExtraSweepAttackDamageRatio;
                    else if (attackObj.GetType() == typeof(SmallJetAttackMO))
                        bonusExtraDamage += damageBuff.ExtraJetAttackDamageRatio;
                    else if (attackObj.GetType() == typeof(BreakAttackMO))
                        bonusExtraDamage += damageBuff.ExtraBreakAttackDamageRatio;
                    else if (attackObj.GetType() == typeof(BigJetAttackMO))
                        bonusExtraDamage += damageBuff.ExtraDashAttackDamageRatio;

                    if (!caster.IsGrounded())
                        bonusExtraDamage += pool.Buff.AirAttack.ExtraDamageRatio;
                }
            }

            // random bonus
            if (Random.Range(0.0f, 1.0f) < criticalProb)
            {
                bonusExtraDamage += criticalRatio;
                a.type = DamageResultType.eCritical;
            }

            // Example: ratio damage 2, level ratio 15 and base 5 give 35. A bonus of 0.5 makes
            // 52.5, which the spread then scales within plus or minus m_DamageRandom.
            a.value = valueObj.GetRatioDamage() * attackLevelRatio + valueObj.GetBaseDamage();
            a.value *= (1 + bonusExtraDamage);
            a.value *= Random.Range(1f - m_DamageRandom, 1f + m_DamageRandom);
            float shieldFactor = valueObj.m_ShieldDamageFactor;
            // The shielded flag only marks the result; the shield factor cuts the value either
            // way. A factor of 0.3 keeps 70%.
            a.shielded = shieldFactor > 0 && target.skillValueObject.GetShieldDamageRatio() > 0;
            a.value *= 1 - shieldFactor;

            return a;
        }

        protected virtual DamageResult CalculateTargetDamage(DamageResult damage, SkillAttackMO attack, SkillCasterMO target)
        {
            BuffPool pool = target.GetBuffPool();
            if (pool != null)
            {
				// Any shield buff absorbs the entire hit and returns before life is touched.
				ShieldBuff shieldBuff = (ShieldBuff)(pool.FindBuffOfType<ShieldBuff>());
                if (shieldBuff != null)
                {
                    shieldBuff.Absorb();
                    damage.value = 0;
                    damage.type = DamageResultType.eAbsorb;
                    damage.shielded = true;
                    return damage;
                }
            }

            target.m_BattleData.LifeCur = Mathf.Max(target.m_BattleData.LifeCur - damage.value, 0);

            return damage;
        }
    }
}
