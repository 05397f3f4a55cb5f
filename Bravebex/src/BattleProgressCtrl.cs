using UnityEngine;
using System.Collections.Generic;
using FendaTix;

/// <summary>
/// Star progress of one chapter: the stars won of the chapter's maximum, and the chest marks
/// along the bar, each reached once the stars meet its requirement. BattleChapterCtrl fills it.
/// </summary>
public class BattleProgressCtrl : MonoBehaviour
{
    public UILabel m_ChapterName;
    public UILabel m_StarNum;
    public UIProgressBar m_StarProgress;
    public UILabel[] m_ChestStarReqs;
    public GameObject[] m_ChestReached;

    private BattleChapter m_Chapter;
    private int m_StarCnt;

    public void SetBattleChapter(BattleChapter chapter)
    {
        m_Chapter = chapter;
        m_ChapterName.text = chapter.Name;
    }

    public void SetStarNum(int num, int max)
    {
        m_StarCnt = num;
        m_StarNum.text = num + "/" + max;
        m_StarProgress.value = max > 0 ? (float)num / max : 0f;
    }

    /// <summary>
    /// A null chest (a "$" entry of the table) keeps its slot and hides its mark.
    /// </summary>
    public void SetChestStarReqs(List<ChapterChest> chests)
    {
        for (int i = 0; i < m_ChestStarReqs.Length; i++)
        {
            ChapterChest chest = i < chests.Count ? chests[i] : null;
            m_ChestStarReqs[i].gameObject.SetActive(chest != null);
            m_ChestReached[i].SetActive(chest != null && m_StarCnt >= chest.StarReq);
            if (chest != null)
                m_ChestStarReqs[i].text = chest.StarReq.ToString();
        }
    }

    /// <summary>
    /// A chest mark's button: shows what the chest gives (its IntParam is the chest index).
    /// </summary>
    public void OnChestClicked(QsUIParam uiParam)
    {
        ChestInfoPage.Ins.SetChapterInfo(m_Chapter, uiParam.IntParam);
        GetComponentInParent<BasePage>().PageManager.PopUp(ChestInfoPage.Ins, null);
    }
}
