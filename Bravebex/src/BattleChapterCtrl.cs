/*
 * Controls one chapter of battle fields. It loads its chapter model on first use, pushes star
 * totals and chest requirements into a progress view, and hands the holding page and effect to
 * each field. Marking it dirty makes the next Update mark every field dirty once.
 */
using UnityEngine;
using FendaTix;

public class BattleChapterCtrl : MonoBehaviour {
    public int m_BattleChapterId;
	public BattleFieldCtrl[] m_FieldsCtrls;
	public string m_ChapterIndex;
	public string m_ChapterName;

	private FendaTix.BattleChapter _bChapter;
	private bool m_Dirty = true;

	public FendaTix.BattleChapter m_BattleChapter{
		get{
			if(_bChapter == null)
			{
				// A null result is not cached, so the lookup is retried on every access until the
				// model exists.
				_bChapter = ModelHub.Ins.GetModel<BattleChapter>(m_BattleChapterId);
			}
			return _bChapter;
		}
	}
	
	public void MarkDirty()
	{
		m_Dirty = true;
	}

	public void setBattleProgress(BattleProgressCtrl battleProgressIns)
	{
		battleProgressIns.SetBattleChapter(m_BattleChapter);
		int TotalStarCnts = IxvaZo.Player.Ins.Records.GetChapterRecord(m_BattleChapterId).TotalStarCnt;
		// Each field holds up to three stars, so the maximum is fields times three; for example, 8
		// fields give 24.
		battleProgressIns.SetStarNum(TotalStarCnts, m_FieldsCtrls.Length * 3);
		// Reads the backing field directly; it was filled by the m_BattleChapter access two lines
		// above.
		battleProgressIns.SetChestStarReqs(_bChapter.Chests);
	}

	public void SetHoldPage(BasePage page, GameObject levelActiveEffect)
	{
		for(int i = 0; i < m_FieldsCtrls.Length; i++)
		{
			m_FieldsCtrls[i].SetHoldPage(page);
			m_FieldsCtrls[i].SetActiveEffect(levelActiveEffect);		
		}
	}
	
	private void Update()
	{
		if(m_Dirty == false)
		{
			return;
		}
		
		m_Dirty = false;
		
		if(m_BattleChapter == null)
		{
			return;
		}
		
		for(int i = 0; i < m_FieldsCtrls.Length; i++)
		{
			m_FieldsCtrls[i].MarkDirty();
		}
	}

}
