/*
 * Computes a hit's damage from attacker stats, buffs and randomness, then applies it to the
 * target's life. Calculate runs two stages. CalculateAttackDamage builds the value, the critical
 * roll and the shield flag. CalculateTargetDamage then either lets a target ShieldBuff absorb the
 * whole hit or subtracts the value from current life. Other code reaches the calculator through
 * the static Instance set in Awake.
 */
using UnityEngine;

public struct DamageResult
{
    public DamageResultType type;
    public bool shielded;
    public float value;
    public Color color;

    public static DamageResult Default;

    /// <summary>
    /// Converts to true for any result type other than eNoHit, so a result can be tested directly
    /// in a condition.
    /// </summary>
    public static implicit operator bool(DamageResult damage)
    {
        return damage.type != DamageResultType.eNoHit;
    }
}

public class DamageCalculator : MonoBehaviour
{
	static public DamageCalculator Instance;
	void Awake()
	{
		Instance = this;
	}
	
	public DamageResult Calculate(BaseAttack attack, SkillCaster target)
	{
		DamageResult attackDamage = CalculateAttackDamage(attack, target);
		
	    return CalculateTargetDamage(attackDamage, attack, target);
	}
	
	private DamageResult CalculateAttackDamage(BaseAttack attack, SkillCaster target)
	{
	    DamageResult damage = new DamageResult();
		float criticalProbablity = attack.GetCriticalProbability();
		// The ratio is stored as a multiplier, and subtracting 1 keeps only the extra part. So 1.5
		// adds 0.5, and anything below 1 adds nothing.
		float criticalDamageRatio = Mathf.Max(0, attack.GetCriticalDamageRatio() - 1);
		damage.type = DamageResultType.eNormal;
		damage.color = attack.m_DamageTextColor;
		
		// Stunned targets get extra critical chance; the default of 1 raises the chance to at
		// least 1.
		if (target.IsStunned())
		{
			criticalProbablity += m_StunExtraCriticalProbablity;
		}
		
		float extraDamageRatio = 0f;
		float baseAttack = 0f;
		
		SkillCaster caster = attack.m_Caster;
		if(caster != null)
		{
			BuffPool casterBuffPool = attack.m_Caster.GetBuffPool();
			baseAttack = caster.m_BattleData.BaseAttack;
			extraDamageRatio += SceneManager.Instance.GetElementDamageData((int)caster.m_BattleData.Elements, (int)target.m_BattleData.Elements);
			if(casterBuffPool != null)
			{
				DamageBuffData damageBuffData = casterBuffPool.Buff.Damage;
				extraDamageRatio		+= damageBuffData.ExtraBaseDamageRatio;
				criticalProbablity		+= damageBuffData.ExtraCriticalProbability;
				criticalDamageRatio		+= damageBuffData.ExtraCriticalDamageRatio;
				
				// These checks compare exact runtime types, so a subclass of these attacks gets
				// none of the type-specific bonuses.
				if (attack.GetType() == typeof(SweepAttack)) {
					extraDamageRatio 	+= damageBuffData.ExtraSweepAttackDamageRatio;
				}
				
				if (attack.GetType() == typeof(JetAttack)) {
					extraDamageRatio += damageBuffData.ExtraJetAttackDamageRatio;
				} else if (attack.GetType() == typeof(BreakAttack)) {
					extraDamageRatio += damageBuffData.ExtraBreakAttackDamageRatio;
				} else if (attack.GetType() == typeof(DashAttack)) {
					extraDamageRatio += damageBuffData.ExtraDashAttackDamageRatio;
				}
				
				// The air-attack bonus applies only while the caster is not grounded.
				if(!caster.IsGrounded()) {
					extraDamageRatio += casterBuffPool.Buff.AirAttack.ExtraDamageRatio;
				}
			}
		}
		float immunity = 0;
		if(target != null && target.GetBuffPool() != null)
		{
			BuffPool targetBuffPool = target.GetBuffPool();
			immunity += targetBuffPool.Buff.Immunity.immunity;
		}
		
		if (Random.Range(0f, 1f) < criticalProbablity)
		{
			extraDamageRatio += criticalDamageRatio;
			damage.type = DamageResultType.eCritical;
		}
		
		// For example, a ratio of 2, base attack 10 and base damage 5 give 25. An extra ratio of
		// 0.5 makes that 37.5, and the default m_DamageRandom then scales it by a random factor
		// between 0.9 and 1.1.
		damage.value = attack.GetRatioDamage() * baseAttack + attack.GetBaseDamage();
		damage.value *= 1 + extraDamageRatio;
		damage.value *= Random.Range(1f - m_DamageRandom, 1f + m_DamageRandom);
		
		// The shield factor always scales the value; shielded is only set when the target also has
		// a shield damage ratio. With a shield factor of 0.3 and immunity of 0.2, 0.7 × 0.8 = 56%
		// of the value remains.
		float shieldFactor = attack.GetShieldFactor();
		damage.shielded = shieldFactor > 0 && target.GetShieldDamageRatio() > 0;
		
		damage.value *= 1 - shieldFactor;
	    damage.value *= 1 - immunity;
		
		return damage;
	}
	
	private DamageResult CalculateTargetDamage(DamageResult damage, BaseAttack attack, SkillCaster target)
	{
        BuffPool buffPool = target.GetBuffPool();
		
		if (buffPool != null)
		{
			// A ShieldBuff absorbs the entire hit whatever its size: Absorb is called, the value
			// is zeroed and life is left untouched.
			ShieldBuff shieldBuff = buffPool.FindBuffOfType<ShieldBuff>();
			
			if (shieldBuff != null)
			{
				shieldBuff.Absorb();
				
				damage.value = 0;
				damage.type = DamageResultType.eAbsorb;
				damage.shielded = true;
				
				return damage;
			}
		}
		
		// Life is clamped at zero, so overkill never leaves it negative.
		target.m_BattleData.LifeCur = Mathf.Max(target.m_BattleData.LifeCur - damage.value, 0);
		
		return damage;
	}
	
	/// <summary>
	/// Added to the critical probability when the target is stunned.
	/// </summary>
	public float m_StunExtraCriticalProbablity = 1f;
	/// <summary>
	/// Half-width of the uniform damage spread; 0.1 means a multiplier between 0.9 and 1.1.
	/// </summary>
	public float m_DamageRandom = 0.1f;
}
