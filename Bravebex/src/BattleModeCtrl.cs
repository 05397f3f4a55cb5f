using UnityEngine;

/// <summary>
/// One battle mode (normal or hard) of BattleSelectPage: its chapter maps and the star progress of
/// the furthest chapter with stars. MarkDirty redraws them on the next update.
/// </summary>
public class BattleModeCtrl : MonoBehaviour
{
    public BattleChapterCtrl[] m_ChapterCtrls;
    public BattleProgressCtrl m_BattleProgress;
    public GameObject m_LevelActiveEffect;

    private bool m_Dirty = true;

    public void MarkDirty()
    {
        m_Dirty = true;
    }

    private void Update()
    {
        if (!m_Dirty)
        {
            return;
        }
        m_Dirty = false;

        BasePage page = GetComponentInParent<BasePage>();
        int shown = 0;
        for (int i = 0; i < m_ChapterCtrls.Length; i++)
        {
            m_ChapterCtrls[i].SetHoldPage(page, m_LevelActiveEffect);
            m_ChapterCtrls[i].MarkDirty();
            if (IxvaZo.Player.Ins.Records.GetChapterRecord(m_ChapterCtrls[i].m_BattleChapterId).TotalStarCnt > 0)
            {
                shown = i;
            }
        }

        if (m_BattleProgress != null && m_ChapterCtrls.Length > 0)
        {
            m_ChapterCtrls[shown].setBattleProgress(m_BattleProgress);
        }
    }
}
