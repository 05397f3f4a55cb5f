/*
 * Sweep attack that counts as in range only when the caster's target lies between m_CastRadiusMin
 * and m_CastRadiusMax, and that turns off m_CanCounRepelTimes after the base start.
 */
using UnityEngine;

public class DuelAttack : SweepAttack {

	public float m_PerfectThreshold = 2.0f;
	public float m_GreatThreshold = 2.5f;


	public int m_GoodComboCount = 1;
	public int m_GreatComboCount = 3;
	public int m_PerfectComboCount = 5;

	public float m_CastRadiusMin = 4;	//基础攻击范围
	public float m_CastRadiusMax = 5;	//基础攻击范围

	public AudioItem m_GoodSound;
	public AudioItem m_GreatSound;
	public AudioItem m_PerfectSound;
	
	protected override void OnStart()
	{
		base.OnStart();
		m_CanCounRepelTimes = false;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override bool InRange(SkillCaster caster){
		return Utilities.InSkillCasterRange(caster, m_CastRadiusMin, m_CastRadiusMax);

	}
}
