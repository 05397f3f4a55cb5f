/*
 * Potion prop that restores a percentage of the devouring SkillCaster's maximum life, capped at
 * that maximum.
 */
using UnityEngine;

public class HealthPotProp : BaseProp
{
	public float m_HealthGain = 100f;

	public override void OnDevoured(PropPicker attractor)
	{
		if(!m_Devoured)
		{
			SkillCaster scaster = attractor.GetComponent<SkillCaster>();
			if(scaster.IsAlived())
			{
                // m_HealthGain is a percent of LifeMax: 25 with LifeMax 400 adds 100, and the
                // default of 100 refills fully.
                scaster.m_BattleData.LifeCur += m_HealthGain * 0.01f * scaster.m_BattleData.LifeMax;
                if (scaster.m_BattleData.LifeCur > scaster.m_BattleData.LifeMax)
                {
                    scaster.m_BattleData.LifeCur = scaster.m_BattleData.LifeMax;
                }
			}

			base.OnDevoured(attractor);
		}
	}
}
