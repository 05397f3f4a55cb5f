/*
 * Binds training chapters to the chapter buttons by index each time the page is entered. A count
 * mismatch between the loaded mode's chapters and m_CenterCtrls is logged, and the loop still runs
 * over every button.
 */
using UnityEngine;

public class TrainingModePage : BasePage
{
	public TraningChapterPage m_PracticeSelectPage;
	public TrainingChapterCtrl[] m_CenterCtrls;
	public static TrainingModePage Ins;

    public override void Awake()
	{
		base.Awake();
		
		Ins = this;
	}
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		FendaTix.BattleMode trainingModeData =
			FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleMode>(
				100004
			);
		
		if(trainingModeData.Chapters.Count != m_CenterCtrls.Length)
		{
			Debuger.LogError("Training views does not match training mode count");
		}
		
		for(int i = 0; i < m_CenterCtrls.Length; ++i)
		{
			m_CenterCtrls[i].m_ChapterAttached = trainingModeData.Chapters[i];
			m_CenterCtrls[i].m_HoldPage = this;
			m_CenterCtrls[i].m_PracticeSelectPage = m_PracticeSelectPage;
		}
	}
}
