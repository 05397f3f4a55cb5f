/*
 * Shows one reward activity row: its title, reward models, progress as current/total, and either a
 * claim button, a claimed button or neither. UpdateContent must run before the click handlers,
 * because it stores the activity id and the page they use. Claiming sends an OpActivityClaim and
 * waits on it through the holding page. On completion the row either shows the claimed tip, or
 * marks itself claimed and opens the lottery reward page with the granted rewards.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardActivityItemCtrl : MonoBehaviour
{

    public UILabel m_Title;

    public ModelListCtrl m_ModelListCtrl;

    public UILabel m_Progress;

    public GameObject m_ButtonClaim;
    public GameObject m_ButtonClaimed;

    public string m_TipsClaimed;

    protected int m_ActivityID;
    protected BasePage m_HoldPage;

    public virtual void UpdateContent(BasePage holdPage, int activityID)
    {
        m_ActivityID = activityID;
        m_HoldPage = holdPage;

        IxvaZo.ActivityData.ActivityDesc activityDesc = IxvaZo.ActivityData.Ins.activityDesc[activityID];
        m_Title.text = activityDesc.name;

        // The list is reset before the activity's Models and Counts are appended in parallel, and
        // Dirty is set only once both are filled.
        m_ModelListCtrl.Reset();
        m_ModelListCtrl.HoldPage = holdPage;
        m_ModelListCtrl.Models.AddRange(activityDesc.RewardModels);
        m_ModelListCtrl.Counts.AddRange(activityDesc.RewardCounts);
        m_ModelListCtrl.Dirty = true;

        IxvaZo.ActivityData.Progress activityProgress = IxvaZo.ActivityData.Ins.GetProgress(activityID);
        // A total of 0 is treated as already claimed: only the claimed button shows and the
        // progress text is hidden.
        if (activityProgress.total == 0)
        {
            setClaimed();
        }
        else
        {
            // Below the target, for example 3/5, only the progress text shows; at or above it, for
            // example 5/5, the claim button appears as well.
            if (activityProgress.current < activityProgress.total)
            {
                m_ButtonClaimed.SetActive(false);
                m_ButtonClaim.SetActive(false);
                m_Progress.gameObject.SetActive(true);
                m_Progress.text = string.Format("{0}/{1}", activityProgress.current, activityProgress.total);
            }
            else
            {
                m_ButtonClaimed.SetActive(false);
                m_ButtonClaim.SetActive(true);
                m_Progress.gameObject.SetActive(true);
                m_Progress.text = string.Format("{0}/{1}", activityProgress.current, activityProgress.total);
            }
        }   
    }

    private void setClaimed()
    {
        m_ButtonClaimed.SetActive(true);
        m_ButtonClaim.SetActive(false);
        m_Progress.gameObject.SetActive(false);
    }

    public void OnButtonClaimedClicked()
    {
        TipsBox.Show(m_TipsClaimed, false);
    }

    public void OnButtonClaimClicked()
    {
        IxvaZo.OpActivityClaim activityClaim = new IxvaZo.OpActivityClaim(m_ActivityID);
        activityClaim.Execute();
        // Execute starts the request before WaitOperation registers OnActivityClaimDone as the
        // completion callback.
        m_HoldPage.WaitOperation(activityClaim, OnActivityClaimDone, true);
    }

    private void OnActivityClaimDone(IxvaZo.IOperation op)
    {
        if (op.Result.HasError)
        {
            // On error the common handler receives this method as its callback.
            m_HoldPage.HandleCommonException(op, OnActivityClaimDone);
            return;
        }
        IxvaZo.OpActivityClaim activityClaim = (IxvaZo.OpActivityClaim)op;
        // A retCode of 0 only repeats the claimed tip and leaves the row unchanged. Any other code
        // removes the local progress, switches the row to claimed and shows the rewards.
        if (activityClaim.retCode == 0)
        {
            TipsBox.Show(m_TipsClaimed, false);
        }
        else
        {
            IxvaZo.ActivityData.Ins.RemoveProgress(m_ActivityID);
            setClaimed();

            // The rewards are copied into a new list before being passed to the reward page.
            List<LotteryRewardPage.RewardInfo> rewards = new List<LotteryRewardPage.RewardInfo>();
            foreach (LotteryRewardPage.RewardInfo pair in activityClaim.m_Rewards)
            {
                rewards.Add(pair);
            }
            m_HoldPage.PageManager.m_LotteryRewardPage.SetRewardInfo(rewards);
            m_HoldPage.PageManager.m_LotteryRewardPage.m_LotteryData = null;
            m_HoldPage.PageManager.PopUp(m_HoldPage.PageManager.m_LotteryRewardPage, BasePage.PageEvent.INVOKER_GOTO_NEXT);
        }
    }
}
