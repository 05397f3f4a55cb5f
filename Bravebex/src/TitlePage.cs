/*
 * Switches to the next page once the logos report done and Time.time has passed m_FakeLoadingTime
 * seconds.
 */
using UnityEngine;

public class TitlePage : BasePage
{
	public GameObject m_NextUIPage;
	
	public float m_FakeLoadingTime = 2.0f;
	
	protected override void OnUpdate()
	{
		if(m_LogosDone && Time.time > m_FakeLoadingTime && m_NextUIPage != null)
		{
			gameObject.SetActive(false);
			m_NextUIPage.SetActive(true);
		}
	}
	
	public void OnLogosDone()
	{
		m_LogosDone = true;
	}
	
	bool m_LogosDone = false;
}
