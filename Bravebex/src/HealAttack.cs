/*
 * Special attack that acts on its first update. It heals one random living mob within m_HealRadius
 * whose x is at or behind the caster's, by m_HealPercent of its maximum life capped at the
 * maximum. It then spawns a heal effect on that mob and reports completion to the caster as a
 * SpecialAI. InRange allows the cast only when the caster's x is at most 9 and any body on the
 * Mobs layer is within the radius.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealAttack : SpecialAttack {

	public float m_HealRadius = 5;
	public float m_HealPercent = 0.2f;
	public int m_HealCount = 1;

	public GameObject m_HealthEffect;

	private bool m_HitTested;

	private float startPosition = 9;

	protected override void OnStart()
	{
		m_HitTested = false;
		base.OnStart();
	}
	
	// Update is called once per frame
	protected override void OnUpdate () {
		if(!m_HitTested)
		{
			int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, m_HealRadius, Utilities.CachedFastbodies, LayerMask.GetMask(new string[]{"Mobs"}));
			//将满足的放在可选目录中
			List<SkillCaster> aliveSkillCaster = new List<SkillCaster>();
			for (int i = 0; i < count; ++i)
			{
				FastBody other = Utilities.CachedFastbodies[i];
				SkillCaster skillCaster = other.GetComponent<SkillCaster>();
				if(skillCaster!=null && skillCaster.IsAlived())
				{
					if(skillCaster.fastbody.position.x <= m_Caster.fastbody.position.x)
					{
						aliveSkillCaster.Add(skillCaster);
					}
				}
			}
			//在备选丛中随机找到回血目标
			int nCount = aliveSkillCaster.Count;
			// The integer Random.Range excludes its upper bound, so index is 0 to nCount - 1; with
			// no candidates nothing is healed or spawned.
			int index = Random.Range(0, nCount);
			if(nCount > 0)
			{
				SkillCaster stCaster = aliveSkillCaster[index];
				//回血
				if (stCaster.m_BattleData.LifeCur < stCaster.m_BattleData.LifeMax)
				{
					// With a maximum of 100, a current life of 90 and a percent of 0.2, the result
					// of 110 is clamped to 100.
					stCaster.m_BattleData.LifeCur += (stCaster.m_BattleData.LifeMax * m_HealPercent);
					if (stCaster.m_BattleData.LifeCur > stCaster.m_BattleData.LifeMax)
					{
						stCaster.m_BattleData.LifeCur = stCaster.m_BattleData.LifeMax;
					}
				}				
				//创建特效
				GameObject createEffect = PoolSpawner.Spawn(m_HealthEffect, stCaster.transform.position, Quaternion.identity, stCaster.transform) as GameObject;
				createEffect.name = m_HealthEffect.name;
			}
			// m_HitTested limits the heal and the completion report to one pass per start.
			m_HitTested = true;
			((SpecialAI)m_Caster).OnSpecialAttackComplete(false);
		}
		base.OnUpdate();
	}
	
	public override bool InRange(SkillCaster caster){
		if(caster.fastbody.position.x > startPosition)
		{
			return false;
		}
		// Unlike the heal pass, this count does not filter for living casters or for x position.
		int count = FastPhysics.Instance.OverlapCircleNonAlloc(transform.position, m_HealRadius, Utilities.CachedFastbodies, LayerMask.GetMask(new string[]{"Mobs"}));
		return count>0;
	}
	
	protected override void OnEditorDraw()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, m_HealRadius);
		
		base.OnEditorDraw();
	}
}
