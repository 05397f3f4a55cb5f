/*
 * Shows an effect under this object once the given field is no longer InEnterable, while the story
 * trigger reports a story or re-entry is available and the home page is in front. Checks begin
 * half a second after Start. The copy is made once and after that only toggled on or off.
 */
using UnityEngine;

public class ConditionalEffect : MonoBehaviour {

	public MainUIStoryEventTrigger m_MainUIStoryEventTrigger;
	public int m_MaxCompleteLevelFieldID = 101028;
	public GameObject m_Effect;

	GameObject m_EffectInst;
    bool m_CanTrigger = false;
	
	float m_StartTime;

	void Start()
	{
		// The enter state is read only here, so a later change is not seen until the component
		// starts again.
		if(IxvaZo.BattleUtilities.GetFieldEnterState(m_MaxCompleteLevelFieldID) != IxvaZo.EEnterable.InEnterable)
		{
			m_CanTrigger = true;
		}
		else
		{
			m_CanTrigger = false;
		}
		
		m_StartTime = Time.unscaledTime;
	}

	void LateUpdate() {
        if (Time.unscaledTime - m_StartTime > 0.5f) {
            if (m_CanTrigger && m_MainUIStoryEventTrigger.CanTriggerAnyStoryOrReEntry() && m_MainUIStoryEventTrigger.m_PageManager.m_HomePage.isFrontPage) {
				if (m_EffectInst == null) {
                    m_EffectInst = (Instantiate(m_Effect) as GameObject);
                    m_EffectInst.transform.parent = this.transform;
                    m_EffectInst.transform.localPosition = m_Effect.transform.localPosition;
                    m_EffectInst.transform.localRotation = m_Effect.transform.localRotation;
                    m_EffectInst.transform.localScale = m_Effect.transform.localScale;
				}
				m_EffectInst.SetActive(true);
			} else {
				if (m_EffectInst != null) {
					m_EffectInst.SetActive(false);
				}
			}
		}	
	}
}
