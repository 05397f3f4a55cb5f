/*
 * Home page for PvP arenas. On entering it hands itself to each arena control and refreshes them.
 * Every frame it keeps the view-records button's new-event mark in line with records pending view.
 * While any record is in progress, it starts a record sync at most once per
 * m_PvpRecordSyncInterval seconds.
 */
using System.Linq;
using IxvaZo;
using UnityEngine;

public class PvpHomePage : BasePage
{
    public FuncButton m_ViewRecord;    
    public PvpArenaCtrl[] m_ArenaCtrlList;
    public float m_PvpRecordSyncInterval = 180f;

    /// <summary>
    /// Starts at zero, so the first sync fires once unscaled time passes the interval, e.g. after
    /// 180 s. After a sync at 200 s, the next is due after 380 s.
    /// </summary>
    private float m_PvpRecordLastSyncTime = 0;

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        for (int i = 0; i < m_ArenaCtrlList.Length; i++)
        {
            m_ArenaCtrlList[i].m_HoldPage = this;
            m_ArenaCtrlList[i].Refresh();
        }
        bool hasNew = PvpData.Ins.Records.Any(x => x.State == PvpRecord.EState.PendingView);
        m_ViewRecord.HasNewEvent = hasNew;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (PvpData.Ins.Records.Any(x => x.State == PvpRecord.EState.InProgress))
        {
            if (Time.unscaledTime > m_PvpRecordLastSyncTime + m_PvpRecordSyncInterval)
            {
                PvpData.SyncRecords opSync = new PvpData.SyncRecords(false);
                // The sync is started but not awaited here.
                opSync.Execute();
                m_PvpRecordLastSyncTime = Time.unscaledTime;
            }
        }
        m_ViewRecord.HasNewEvent = PvpData.Ins.Records.Any(x => x.State == PvpRecord.EState.PendingView);
    }

    public void OnViewRecordsClicked()
    {
        // Pending results win: the result page opens while any record is pending view, otherwise
        // the full record list.
        if (PvpData.Ins.Records.Any(x => x.State == PvpRecord.EState.PendingView))
            PageManager.PushTo(PvpResultPage.Ins);
        else
            PageManager.PushTo(PvpRecordPage.Ins);
    }
}
