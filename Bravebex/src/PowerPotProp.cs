/*
 * Potion prop that restores a percentage of the devouring SkillCaster's maximum power, capped at
 * that maximum.
 */
using UnityEngine;

public class PowerPotProp : BaseProp
{
	public float m_PowerGain = 100f;

	public override void OnDevoured(PropPicker attractor)
	{
		if(!m_Devoured)
		{
			SkillCaster scaster = attractor.GetComponent<SkillCaster>();
			if(scaster.IsAlived())
			{
                // m_PowerGain is a percent of PowerMax: 50 with PowerMax 200 adds 100.
                scaster.m_BattleData.PowerCur += m_PowerGain * 0.01f * scaster.m_BattleData.PowerMax;
                if (scaster.m_BattleData.PowerCur > scaster.m_BattleData.PowerMax)
                {
                    scaster.m_BattleData.PowerCur = scaster.m_BattleData.PowerMax;
                }
			}

			base.OnDevoured(attractor);
		}
	}
}
