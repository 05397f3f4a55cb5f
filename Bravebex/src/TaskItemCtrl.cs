using UnityEngine;

/// <summary>
/// One task row of TaskPage: name, description, rewards and the claim button, shown once the task
/// can be achieved. A claimed task shows its rewards in TaskCompletePage and leaves the page's list
/// when that page hides.
/// </summary>
public class TaskItemCtrl : MonoBehaviour
{
    public UILabel m_Name;
    public UILabel m_Desc;
    public ModelListCtrl m_ModelListCtrl;
    public GameObject m_ButtonClaim;

    [HideInInspector]
    public IxvaZo.TaskData m_TaskAttached;
    [HideInInspector]
    public TaskPage m_TaskPage;

    public void Refresh()
    {
        m_Name.text = m_TaskAttached.Name;
        m_Desc.text = m_TaskAttached.Desc;

        m_ModelListCtrl.Reset();
        m_ModelListCtrl.HoldPage = m_TaskPage;
        for (int i = 0; i < m_TaskAttached.RewardIds.Length; ++i)
        {
            // A reward id of -1 is an empty slot.
            if (m_TaskAttached.RewardIds[i] != -1)
            {
                m_ModelListCtrl.Models.Add(m_TaskAttached.RewardIds[i]);
                m_ModelListCtrl.Counts.Add(m_TaskAttached.RewardCnts[i]);
            }
        }
        m_ModelListCtrl.Dirty = true;

        m_ButtonClaim.SetActive(m_TaskAttached.CanAchieve);
    }

    public void OnButtonClaimClicked()
    {
        var op = new IxvaZo.TaskData.CompleteTask(m_TaskAttached);
        op.Execute();
        m_TaskPage.WaitOperation(op, OnCompleteTaskDone, true);
    }

    private void OnCompleteTaskDone(IxvaZo.IOperation op)
    {
        if (op.Result.HasError)
        {
            m_TaskPage.HandleCommonException(op, OnCompleteTaskDone);
            return;
        }
        TaskCompletePage.Ins.SetParams(m_TaskAttached.RewardIds, m_TaskAttached.RewardCnts, new EventDelegate(() => m_TaskPage.OnTaskItemRemoved(this)));
        m_TaskPage.PageManager.PopUp(TaskCompletePage.Ins);
    }
}
