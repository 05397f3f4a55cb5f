/*
 * Shows one training chapter: its title, key cost and a TrainingFieldCtrl per field, plus the
 * chance count and cooldown every frame. The chapter is set by TrainingChapterCtrl or restored by
 * PageLoad, and it must be set before the page is entered.
 */
using System;
using UnityEngine;

public class TraningChapterPage : BasePage
{
	public UILabel m_Title;
	public UILabel m_Description;
	
	public UILabel m_CoolDownLabel;
	public UILabel m_ChanceLeft;
	
	public UILabel m_KeyConsume;
	
	public BattleDetailPage m_PracticeDetailPage;
	
	public TrainingFieldCtrl[] m_Levels;
	
	public string m_CoolDownFormat = "Cool Down {0}";
	
	public string m_ChanceLeftFormat = "{0} Chances left today";
	
	public string m_OutOfChanceFormat = "Out of chance today";

	[HideInInspector]
	public FendaTix.BattleChapter m_ChapterAttached;

    /// <summary>
    /// Appends the chapter ProtoID and a comma to the base state, in the form PageLoad reads back.
    /// </summary>
    public override string PageSave()
    {
        string str = base.PageSave();
        str += m_ChapterAttached.ProtoID.ToString();
        str += ',';
        return str;
    }

    /// <summary>
    /// Reads the digits from start to the next comma, so for "42," at start it restores chapter 42
    /// and returns the index after the comma.
    /// </summary>
    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);
        int idxComma = str.IndexOf(',', start);
        int chapterProtoID = Int32.Parse(str.Substring(start, idxComma - start));
        m_ChapterAttached = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleChapter>(chapterProtoID);
        return idxComma + 1;
    }
	
	protected override void OnEnterBegin()
	{
		base.OnEnterBegin();
		
		m_Title.text = m_ChapterAttached.Name;
		m_Description.text = m_ChapterAttached.Desc;
		
		// The key cost is taken from the first field, so the chapter needs at least one field.
		m_KeyConsume.text = "x"
			+ m_ChapterAttached.Fields[0].KeyRequired.ToString();

		for(int i = 0; i < m_Levels.Length; ++i)
		{
			// Level slots beyond the chapter's field count are hidden.
			if(i >= m_ChapterAttached.Fields.Count)
			{
				m_Levels[i].gameObject.SetActive(false);
				continue;
			}
			m_Levels[i].gameObject.SetActive(true);
			
			m_Levels[i].m_HoldPage = this;
			m_Levels[i].m_BattleDetailPage = m_PracticeDetailPage;
			m_Levels[i].m_BattleAttached = m_ChapterAttached.Fields[i];
			m_Levels[i].Refresh();
		}
		
		UpdateCoolDown();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		UpdateCoolDown();
	}
	
	private void UpdateCoolDown()
	{
		int chanceLeft = IxvaZo.BattleUtilities.GetChapterTicket(m_ChapterAttached.ProtoID);
		int coolDown = IxvaZo.BattleUtilities.GetChapterCoolDown(m_ChapterAttached.ProtoID);
		
		if(chanceLeft > 0)
		{
			m_ChanceLeft.text = string.Format(m_ChanceLeftFormat,
				IxvaZo.BattleUtilities.GetChapterTicket(m_ChapterAttached.ProtoID).ToString()
			);
		}
		else
		{
			m_ChanceLeft.text = string.Format(m_OutOfChanceFormat,
				IxvaZo.BattleUtilities.GetChapterTicket(m_ChapterAttached.ProtoID).ToString()
			);
		}
		// The cooldown shows only while chances remain. Example: 125 seconds formats as 02 and 05.
		if(coolDown > 0 && chanceLeft > 0)
		{
			TimeSpan cd = TimeSpan.FromSeconds((double)coolDown);
			m_CoolDownLabel.text = string.Format(m_CoolDownFormat,
				cd.Minutes.ToString("D2"), cd.Seconds.ToString("D2"));
		}
		else
		{
			m_CoolDownLabel.text = string.Empty;
		}
	}
}
