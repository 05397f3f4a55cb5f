/*
 * Plays pooled effects when the active knight's final ability changes. MarkDirty sets a flag, and
 * the next Update clears it by comparing the ability with the last one seen. A rise spawns a burst
 * effect, and any change spawns an AbilityChangeEffect text that counts the difference. Spawned
 * objects are kept in a list so they return to the pool together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
	
public class GlobalUIEffectCtrl : MonoBehaviour {

	public static GlobalUIEffectCtrl Inst;

	public GameObject m_EffectCamera;
	public GameObject m_Container;
	public Poolable m_AbilityEffect;
	public Poolable m_AbilityEffectText;
	public PageManager m_PageManager;

	float m_LastSpawnTime;
	bool m_Dirty;
	List<GameObject> m_ActiveEffectList = new List<GameObject>();
	/// <summary>
	/// -1 means no value has been seen yet, so the first reading only records the ability and shows
	/// nothing.
	/// </summary>
	int lastAbility = -1;
	
	void Awake()
	{
		Inst = this;
	}
	
	void StopAllEffects()
	{
		foreach(GameObject effectGo in m_ActiveEffectList)
		{
			PoolSpawner.DeSpawn(effectGo);
		}
		
		m_ActiveEffectList.Clear();
	}
	
	void UpdateAbilityChangeEffect()
	{
		// On the listed pages nothing is shown, but lastAbility is still updated, so that change
		// is dropped rather than shown later.
		bool bPopUpWindow = true;
		
		if(m_PageManager != null && m_PageManager.FrontPage != null)
		{
			System.Type pageType = m_PageManager.FrontPage.GetType();
			if(pageType == typeof(LotteryRewardPage) || pageType == typeof(StorePage)|| pageType == typeof(SystemSettingPage))
			{
				bPopUpWindow = false;
			}
		}
		
		int newAbility = (int)IxvaZo.Player.Ins.Asset.ActiveKnight.FinalAbility;
		if(lastAbility != newAbility)
		{
			// For example, 1200 to 1250 gives the burst plus text counting to +50; 1250 to 1200
			// gives only text counting to -50.
			if(lastAbility != -1 && bPopUpWindow)
			{
				StopAllEffects();
				if(newAbility > lastAbility)
				{
					m_ActiveEffectList.Add(PoolSpawner.Spawn(m_AbilityEffect.gameObject, 
					                                         m_AbilityEffect.transform.position, 
					                                         m_AbilityEffect.transform.rotation, null));
				}
				
				GameObject abilityText = PoolSpawner.Spawn(m_AbilityEffectText.gameObject, m_Container.transform);
				// The template's world position and rotation become local values under the
				// container.
				abilityText.transform.localPosition = m_AbilityEffectText.transform.position;
				abilityText.transform.localRotation = m_AbilityEffectText.transform.rotation;
				
				AbilityChangeEffect effect = abilityText.GetComponent<AbilityChangeEffect>();
				effect.PlayAnimation(lastAbility, newAbility);
				
				m_ActiveEffectList.Add(abilityText);
				m_LastSpawnTime = Time.unscaledTime;
			}
			
			lastAbility = newAbility;
		}
	}
	
	void Update()
	{
		if (m_Dirty)
		{
			UpdateAbilityChangeEffect();
			m_Dirty = false;
		}
	}
	
	public void MarkDirty()
	{
		m_Dirty = true;
	}
	
	public void OnPageChanged()
	{
		// Effects spawned less than half a second ago survive a page change; older ones go back to
		// the pool.
		if (Time.unscaledTime - m_LastSpawnTime > 0.5f)
		{
			StopAllEffects();
		}
	}
	
}
