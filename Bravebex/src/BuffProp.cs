/*
 * Prop that, when devoured by a living SkillCaster that has a buff pool, adds m_Buff to it under
 * this object's name before the base handling runs.
 */
using UnityEngine;

public class BuffProp : BaseProp
{
	public BaseBuff m_Buff;

	public override void OnDevoured(PropPicker attractor)
	{
		if(!m_Devoured)
		{
			SkillCaster scaster = attractor.GetComponent<SkillCaster>();
			BuffPool bpool = scaster.GetBuffPool();

			if(scaster.IsAlived() && m_Buff != null && bpool != null)
			{
				bpool.NewBuff(m_Buff, gameObject.name);
			}

			base.OnDevoured(attractor);
		}
	}
}
