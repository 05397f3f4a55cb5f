/*
 * Shows what a chapter chest needs and gives. SetChapterInfo writes the chest's star requirement
 * to m_PropNum. It loads the reward ids and reward counts into the model list, where they pair by
 * index, and sets Dirty so the list redraws.
 */
using UnityEngine;
using FendaTix;
using System.Collections.Generic;

public class ChestInfoPage : BasePage
{
    public static ChestInfoPage Ins;

    public UILabel m_PropNum;
    public ModelListCtrl m_ModelList;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);

        Refresh(null);
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
    }

    /// <summary>
    /// Writes to the same label that SetChapterInfo fills with the star requirement.
    /// </summary>
    public void SetStarNum(int num)
    {
        m_PropNum.text = num.ToString();
    }

    public void SetChapterInfo(BattleChapter chapter,int id)
    {
        // id must be a valid index into chapter.Chests.
        var chest = chapter.Chests[id];
        m_PropNum.text = chest.StarReq.ToString();

        // Reset comes first because the AddRange calls below append to the lists.
        m_ModelList.Reset();
        m_ModelList.HoldPage = this;
        m_ModelList.Models.AddRange(chest.RewardIds);
        m_ModelList.Counts.AddRange(chest.RewardParams);

        m_ModelList.Dirty = true;
    }
}
