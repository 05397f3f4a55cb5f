using UnityEngine;

/// <summary>
/// One collect activity row: a reward row (RewardActivityItemCtrl) that also lists the items
/// handed in for the reward.
/// </summary>
public class CollectActivityItemCtrl : RewardActivityItemCtrl
{
    public ModelListCtrl m_CollectListCtrl;

    public override void UpdateContent(BasePage holdPage, int activityID)
    {
        base.UpdateContent(holdPage, activityID);

        IxvaZo.ActivityData.ActivityDesc activityDesc = IxvaZo.ActivityData.Ins.activityDesc[activityID];
        m_CollectListCtrl.Reset();
        m_CollectListCtrl.HoldPage = holdPage;
        m_CollectListCtrl.Models.AddRange(activityDesc.CollectModels);
        m_CollectListCtrl.Counts.AddRange(activityDesc.CollectCounts);
        m_CollectListCtrl.Dirty = true;
    }
}
