/*
 * Chapter button: on click it gives its chapter to the practice-select page and pushes that page,
 * and does nothing while any of its three references is unset.
 */
using UnityEngine;

public class TrainingChapterCtrl : MonoBehaviour
{
	[HideInInspector]
	public FendaTix.BattleChapter m_ChapterAttached;
	
	[HideInInspector]
	public TraningChapterPage m_PracticeSelectPage;
	
	[HideInInspector]
	public TrainingModePage m_HoldPage;
	
	public void DoOnClick()
	{
		if(m_ChapterAttached == null
		|| m_PracticeSelectPage == null
		|| m_HoldPage == null)
		{
			return;
		}
		
		m_PracticeSelectPage.m_ChapterAttached = m_ChapterAttached;
		m_HoldPage.PageManager.PushTo(m_PracticeSelectPage, null);
	}
}
