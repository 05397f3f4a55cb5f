/*
 * Lists PvP records newest first in a recycling grid. On entering, if any record is still in
 * progress, the list stays hidden until a record sync completes; otherwise it is built at once.
 * WrapListInit sorts the records, keeps at most WrapItemCnt pooled rows, and gives the grid an
 * index range from 0 down to -(Count - 1). OnInitializeItem maps each index back to a record by
 * negating it.
 */
using System;
using System.Linq;
using IxvaZo;
using UnityEngine;

public class PvpRecordPage : BasePage
{
    public PvpRecordItemCtrl m_ItemPrefab;
    public UIBetterGrid m_WrapContent;
    /// <summary>
    /// Upper bound on pooled row objects, not on the number of records shown.
    /// </summary>
    public int WrapItemCnt = 5;

    public static PvpRecordPage Ins = null;
    public override void Awake()
    {
        base.Awake();
        Ins = this;
        m_WrapContent.onInitializeItem = OnInitializeItem;
    }

    private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Grid indices are zero or negative, so realIndex -3 shows Records[3], the fourth newest.
        int index = -realIndex;
        if (index >= PvpData.Ins.Records.Count)
        {
            return;
        }
        PvpRecordItemCtrl ctrl = go.GetComponent<PvpRecordItemCtrl>();
        ctrl.m_HoldPage = this;
        ctrl.m_Record = PvpData.Ins.Records[-realIndex];
        ctrl.Refresh();
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        if (PvpData.Ins.Records.Any(x => x.State == PvpRecord.EState.InProgress))
        {
            m_WrapContent.gameObject.SetActive(false);
            PvpData.SyncRecords opSync = new PvpData.SyncRecords(false);
            opSync.Execute();
            WaitOperation(opSync, OnSyncRecordsDone);
        }
        else
        {
            WrapListInit();
        }
    }

    private void WrapListInit()
    {
        PvpData.Ins.Records.Sort(delegate(PvpRecord t0, PvpRecord t1) {
            // Negating the comparison sorts by descending TimeStamp.
            return -t0.TimeStamp.CompareTo(t1.TimeStamp);
        });
        // For example, 12 records give 5 rows and minIndex -11, while 2 records give 2 rows.
        int itemCnt = Mathf.Min(WrapItemCnt, PvpData.Ins.Records.Count);
        Transform parent = m_WrapContent.transform;
        int childCnt = parent.childCount;
        if (itemCnt < childCnt)
        {
            // Surplus rows beyond itemCnt are destroyed; missing rows are added from the prefab
            // below.
            for (int i = itemCnt; i < childCnt; i++)
            {
                NGUITools.Destroy(parent.GetChild(itemCnt).gameObject);
            }
        }
        else if (itemCnt > childCnt)
        {
            for (int i = childCnt; i < itemCnt; i++)
            {
                NGUITools.AddChild(m_WrapContent.gameObject, m_ItemPrefab.gameObject);
            }
        }
        m_WrapContent.maxIndex = 0;
        m_WrapContent.minIndex = -(PvpData.Ins.Records.Count - 1);
        m_WrapContent.gameObject.SetActive(true);
        m_WrapContent.ResetPosition();
    }

    private void OnSyncRecordsDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            WrapListInit();
        }
        else
        {
            // A failed sync goes to the common handler with this method as callback, and the list
            // stays hidden.
            HandleCommonException(op, OnSyncRecordsDone);
            return;
        }
    }
}
