/*
 * Lists friend and system mail in two grids of a tabbed page, rebuilding both from MailHub on
 * every Refresh by destroying old items and spawning one prefab item per mail, up to
 * m_MaxDisplayCount each. Each item gets its mail, grid and this page. Unread badges and count
 * labels are recomputed with each rebuild. Reading all system mail starts a ReadAll operation; on
 * success the page refreshes and a coroutine shows each reward as a tip, one per m_AllRecvInterval
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using FendaTix;
using IxvaZo;
using System.Collections.Generic;

public class MailBoxPage : TabbedPage
{
    public GameObject m_MailItemPrefab;

    public UIGrid m_FriendMailGrid;
    public UIGrid m_SystemMailGrid;

    public UIScrollView m_FriendScrollView;
    public UIScrollView m_SystemScrollView;

    public UISprite m_SystemMailEvent;
    public UISprite m_FriendMailEvent;
    public UILabel m_FriendMailLabel;
    public UILabel m_SystemMailLabel;
    public float m_AllRecvInterval = .3f;
    public GameObject m_SystemMailTitle;
    public GameObject m_FriendMailTitle;

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        // Opens on tab 1, the friend tab as OnTabSwitched shows, when there is no system mail but
        // there is player mail.
        if (MailHub.Ins.SystemMails.Count == 0 && MailHub.Ins.PlayerMails.Count > 0)
        {
            ActivateTab(1);
        }

        Refresh(null);
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);

        RemoveMails();
        AddMails();
        ResetEvents();

        m_FriendMailLabel.text = string.Format(m_FriendMailText, Statistics.Ins.NumKeyReceivedTdy, MailHub.Ins.KeyAcceptPerDay);

        int counter = 0;

        // The system count shown against the box capacity comes from all MailList entries of the
        // system type, not from the SystemMails list used for the grid.
        IEnumerable<MailData> systemMailQuery = from x in MailHub.Ins.MailList
                                                where x.Type == MailType.SystemMail
                                                select x;
        counter = systemMailQuery.Count();

        m_SystemMailLabel.text = string.Format(m_SystemMailText, counter, MailHub.Ins.SystemMailBoxCap);
    }

    protected override void OnTabSwitched(int fromIdx, int toIdx)
    {
        if (toIdx == 1)
        {
            m_SystemMailTitle.SetActive(false);
            m_FriendMailTitle.SetActive(true);
        }
        else
        {
            m_SystemMailTitle.SetActive(true);
            m_FriendMailTitle.SetActive(false);
        }
    }
    #region Functional Methods

    /// <summary>
    /// Children are gathered into a list before detaching, because after DetachChildren the grid
    /// transform no longer lists them; each one is then removed from the grid and destroyed.
    /// </summary>
    private void RemoveMails(UIGrid grid)
    {
        List<GameObject> removeList = new List<GameObject>();

        foreach (Transform childTf in grid.transform)
        {
            removeList.Add(childTf.gameObject);
        }

        grid.transform.DetachChildren();

        foreach (GameObject child in removeList)
        {
            grid.RemoveChild(child.transform);
            NGUITools.Destroy(child);
        }
    }
    private void RemoveMails()
    {
        RemoveMails(m_SystemMailGrid);
        RemoveMails(m_FriendMailGrid);
    }
    private void AddMails()
    {
        AddMails(m_FriendMailGrid, MailHub.Ins.PlayerMails);
        AddMails(m_SystemMailGrid, MailHub.Ins.SystemMails);

        // Reset position
        if (MailHub.Ins.PlayerMails.Count < 3)
        {
            m_FriendScrollView.ResetPosition();
        }
        if (MailHub.Ins.SystemMails.Count < 3)
        {
            m_SystemScrollView.ResetPosition();
        }
    }

    private void AddMails(UIGrid grid, List<MailData> Tasks)
    {
        int counter = 0;

        foreach (MailData td in Tasks)
        {
            var childItem = NGUITools.AddChild(grid.gameObject, m_MailItemPrefab);
            MailItemCtrl MIC = childItem.GetComponent<MailItemCtrl>();

            // New callback system
            MIC.m_MailAttached = td;
            MIC.m_GridAligner = grid;
			MIC.m_MailPage = this;

            // The counter rises after each item is added, so a limit of 20 shows at most 20 items,
            // and a limit of 0 or less still shows one.
            if (++counter >= m_MaxDisplayCount)
            {
                break;
            }
        }

        grid.Reposition();
    }

    private void ResetEvents()
    {
        bool hasSystemNew = false;

        foreach (MailData md in MailHub.Ins.SystemMails)
        {
            if (md.State == MailState.UnRead)
            {
                hasSystemNew = true;
            }
        }
        m_SystemMailEvent.enabled = hasSystemNew;

        hasSystemNew = false;
        foreach (MailData md in MailHub.Ins.PlayerMails)
        {
            if (md.State == MailState.UnRead)
            {
                hasSystemNew = true;
            }
        }
        m_FriendMailEvent.enabled = hasSystemNew;
    }
    #endregion

    #region Public Callbacks

    public string m_ReadallContentFormat = "you've got {0} {1}";
    /// <summary>
    /// Checks only that some system mail exists, whatever its state; with none, a tip shows and no
    /// operation starts.
    /// </summary>
    public void OnReadAllSystemMails()
    {
        bool hasUnopedSystemMail = false;

        foreach (MailData md in MailHub.Ins.MailList)
        {
            if (md.Type == MailType.SystemMail)
            {
                hasUnopedSystemMail = true;
                break;
            }
        }

        if (!hasUnopedSystemMail)
        {
            TipsBox.Show(m_NoMailTips);
            return;
        }

        QsNetOperation op = new MailHub.ReadAll(MailType.SystemMail);
        op.Execute();
        WaitOperation(op, ReadAllDoneCallback, true);
    }

    public void OnReadAllFriendMails()
    {
    }

    public string m_FriendMailText;
    public string m_SystemMailText;
    public string m_NoMailTips;

    public int m_MaxDisplayCount = 20;

    /// <summary>
    /// Refreshes before the reward tips start, so the grids show the read state while the tips
    /// play.
    /// </summary>
    private void ReadAllDoneCallback(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            Refresh(null);

            MailHub.ReadAll mrao = (MailHub.ReadAll)op;
            StartCoroutine(ShowAllRewards(mrao.m_RewardIds, mrao.m_RewardParams));
        }
        else
        {
            HandleCommonException(op, ReadAllDoneCallback);
        }
    }

    /// <summary>
    /// Singleton models show the matching parameter as the amount, other models show 1; ids and
    /// params are paired by index, e.g. two ids give two tips m_AllRecvInterval seconds apart.
    /// </summary>
    IEnumerator ShowAllRewards(int[] ids, int[] pars)
    {
        List<int> rewardIds = new List<int>(ids);
        List<int> rewardPars = new List<int>(pars);

        for (int i = 0; i < rewardIds.Count; ++i)
        {
            string content = null;
            IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(rewardIds[i]);
            if (model.Singleton)
            {
                content = string.Format(m_ReadallContentFormat, model.Name, rewardPars[i]);
            }
            else
            {
                content = string.Format(m_ReadallContentFormat, model.Name, 1);
            }
            ShowTips(content, true);

            yield return new WaitForSeconds(m_AllRecvInterval);
        }
    }
    #endregion
}
