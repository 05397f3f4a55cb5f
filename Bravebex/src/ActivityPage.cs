/*
 * Builds an activity page whose tabs at indices 2, 3 and 4 show the Reward, Collect and CountDown
 * activities from ActivityData. Start first removes each of those tabs whose main description is
 * missing or outside its time window and nulls the matching header control; UpdateAcivities checks
 * those controls, so the removal must come first. Each list is a pool of item controls cloned from
 * a template and bound to the activities active now, which GetActivityDescs selects by type and
 * date. OnUpdate rebuilds the lists whenever m_Dirty is set, and Inst exposes the most recently
 * awakened page.
 */
using System;
using System.Collections.Generic;
using IxvaZo;
using UnityEngine;

public class ActivityPage : TabbedPage
{
    public ActivityDetailCtrl m_FirstRechangeRewardPage = null;
    public VipGiftPage       m_VipGiftPage          = null;

    public UIGrid m_RewardActivityGrid = null;
    public UIGrid m_CollectActivityGrid = null;

    // Templete
    public RewardActivityItemCtrl m_RewardActivityItemCtrl = null;
    /// <summary>
    /// Templates cloned under the grids by UpdateAcivities; each must carry the matching item
    /// control component, because GetComponent is read straight off the clone.
    /// </summary>
    public CollectActivityItemCtrl m_CollectActivityItemCtrl = null;

    // Desc
    public ActivityTitleItemCtrl m_RewardDesc = null;
    /// <summary>
    /// Header controls; UpdateLeftPanel sets one to null when it removes that tab, which switches
    /// off that section in UpdateAcivities.
    /// </summary>
    public ActivityTitleItemCtrl m_CollectDesc = null;
    public ActivityTitleItemCtrl m_CountDownDesc = null;

    /// <summary>
    /// Destroyed by UpdateAcivities when no activity of that type is active now, even if the type's
    /// main description is still in time.
    /// </summary>
    public GameObject m_RewardTabButton = null;
    public GameObject m_CollectTabButton = null;

    // Temp
    public bool m_SortItems = false;

    /// <summary>
    /// Set in Awake, so it holds whichever instance awoke last.
    /// </summary>
    public static ActivityPage Inst = null;

    /// <summary>
    /// Item pools kept in the same order as the list from GetActivityDescs, so item i always shows
    /// activity i.
    /// </summary>
    List<RewardActivityItemCtrl> m_RewardActivityItems = new List<RewardActivityItemCtrl>();
    List<CollectActivityItemCtrl> m_CollectActivityItems = new List<CollectActivityItemCtrl>();

    public override void Awake()
    {
        base.Awake();
        Inst = this;
    }

    /// <summary>
    /// Only tabs 2 to 4 are examined, from the last down; indices above 4 match no branch, and tabs
    /// 0 and 1 are never touched. A tab is kept, with both its Label-On and Label-Off children set
    /// to the activity name, when its main description exists and IsInTime; otherwise the tab
    /// object is destroyed. If the first tab has no UIGrid parent, nothing changes.
    /// </summary>
    void UpdateLeftPanel()
    {
        UIGrid grid = m_Tabs[0].Tab.gameObject.GetComponentInParent<UIGrid>();
        if (grid != null)
        {
            bool dirty = false;
            for (int i = m_Tabs.Count - 1; i >= 2; --i)
            {
                if (i == 4)
                {
                    ActivityData.ActivityMainDesc desc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.CountDown];
                    if (desc != null && desc.IsInTime)
                    {
                        UILabel labelOn = m_Tabs[i].Tab.transform.FindChild("Label-On").gameObject.GetComponent<UILabel>();
                        UILabel labelOff = m_Tabs[i].Tab.transform.FindChild("Label-Off").gameObject.GetComponent<UILabel>();
                        labelOn.text = desc.name;
                        labelOff.text = desc.name;
                    }
                    else
                    {
                        // DestroyImmediate takes the tab out of the hierarchy at once, so the
                        // Reposition below lays out only the surviving tabs in this same frame.
                        UnityEngine.Object.DestroyImmediate(m_Tabs[i].Tab.gameObject);
                        // With this header control null, UpdateAcivities no longer writes the
                        // countdown description.
                        m_CountDownDesc = null;
                        dirty = true;
                    }
                }
                else if (i == 3)
                {
                    ActivityData.ActivityMainDesc desc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.Collect];
                    if (desc != null && desc.IsInTime)
                    {
                        UILabel labelOn = m_Tabs[i].Tab.transform.FindChild("Label-On").gameObject.GetComponent<UILabel>();
                        UILabel labelOff = m_Tabs[i].Tab.transform.FindChild("Label-Off").gameObject.GetComponent<UILabel>();
                        labelOn.text = desc.name;
                        labelOff.text = desc.name;
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(m_Tabs[i].Tab.gameObject);
                        m_CollectDesc = null;
                        dirty = true;
                    }
                }
                else if (i == 2)
                {
                    ActivityData.ActivityMainDesc desc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.Reward];
                    if (desc != null && desc.IsInTime)
                    {
                        UILabel labelOn = m_Tabs[i].Tab.transform.FindChild("Label-On").gameObject.GetComponent<UILabel>();
                        UILabel labelOff = m_Tabs[i].Tab.transform.FindChild("Label-Off").gameObject.GetComponent<UILabel>();
                        labelOn.text = desc.name;
                        labelOff.text = desc.name;
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(m_Tabs[i].Tab.gameObject);
                        m_RewardDesc = null;
                        dirty = true;
                    }
                }
            }

            if (dirty)
            {
                // Layout is redone only when at least one tab was removed; renaming alone leaves
                // positions as they are.
                grid.Reposition();
            }
        }
    }

    public override void Start()
    {
        base.Start();
        m_PageManager = GetComponentInParent<PageManager>();

        // Tab removal happens only here, on Start with m_Dirty set; OnUpdate later rebuilds the
        // lists but never revisits the tabs.
        if(m_Dirty)
        {
            UpdateLeftPanel();
            UpdateAcivities();
            m_Dirty = false;
        }
    }

    public override void OnEnter(BasePage.PageEvent p)
    {
        // An IntParam other than -1 resets the VIP gift page's level before the base class enters
        // the page; a null event leaves it as it is.
        if (p != null && p.IntParam != -1)
        {
            m_VipGiftPage.ResetVipLevel();
        }
        base.OnEnter(p);
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        m_FirstRechangeRewardPage.UpdateEventNotation();
        m_VipGiftPage.MakeDirty();

        // The progress sync is started without waiting; this page never reads its result.
        OpSyncActivityProgress op = new OpSyncActivityProgress(false);
        op.Execute();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if(m_Dirty)
        {
            UpdateAcivities();
            m_Dirty = false;
        }
    }

    /// <summary>
    /// The Reward and Collect sections each run only when their header, grid and template are all
    /// assigned. The pool grows by cloning the template under the grid and shrinks by destroying
    /// items from the end, then item i is bound to activity i by id. For example, 5 pooled items
    /// and 3 active activities destroy the last 2 and rebind the first 3.
    /// </summary>
    void UpdateAcivities()
    {
        if (m_RewardDesc != null && m_RewardActivityGrid != null && m_RewardActivityItemCtrl != null)
        {
            List<ActivityData.ActivityDesc> Rewards = GetActivityDescs(ActivityData.ActivityType.Reward);
            // With no active activity the tab button is destroyed, and the loops below then empty
            // the whole pool.
            if(Rewards.Count == 0)
            {
                UnityEngine.Object.DestroyImmediate(m_RewardTabButton);
            }

            while (m_RewardActivityItems.Count < Rewards.Count)
            {
                // AddChild parents the clone under the grid; the component lookup relies on the
                // template carrying a RewardActivityItemCtrl.
                GameObject go = NGUITools.AddChild(m_RewardActivityGrid.gameObject, m_RewardActivityItemCtrl.gameObject);
                RewardActivityItemCtrl ctrl = go.GetComponent<RewardActivityItemCtrl>();

                m_RewardActivityItems.Add(ctrl);
            }

            while (m_RewardActivityItems.Count > Rewards.Count)
            {
                RewardActivityItemCtrl toRemove = m_RewardActivityItems[m_RewardActivityItems.Count-1];
                m_RewardActivityItems.RemoveAt(m_RewardActivityItems.Count - 1);
                GameObject.DestroyImmediate(toRemove.gameObject);
            }

            for (int i = 0; i < Rewards.Count; ++i)
            {
                ActivityData.ActivityDesc desc = Rewards[i];
                RewardActivityItemCtrl ctrl = m_RewardActivityItems[i];
                ctrl.UpdateContent(this, desc.id);
            }

            if (m_RewardDesc != null)
            {
                ActivityData.ActivityMainDesc mainDesc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.Reward];
                // The header takes its start, end and text from the type's main description, not
                // from any single activity.
                m_RewardDesc.Init(mainDesc.StartDate, mainDesc.EndDate, mainDesc.desc);
            }
        }

        if (m_CollectDesc != null && m_CollectActivityGrid != null && m_CollectActivityItemCtrl != null)
        {
            List<ActivityData.ActivityDesc> Collects = GetActivityDescs(ActivityData.ActivityType.Collect);
            if(Collects.Count == 0)
            {
                UnityEngine.Object.DestroyImmediate(m_CollectTabButton);
            }

            while (m_CollectActivityItems.Count < Collects.Count)
            {
                GameObject go = NGUITools.AddChild(m_CollectActivityGrid.gameObject, m_CollectActivityItemCtrl.gameObject);
                CollectActivityItemCtrl ctrl = go.GetComponent<CollectActivityItemCtrl>();

                m_CollectActivityItems.Add(ctrl);
            }

            while (m_CollectActivityItems.Count > Collects.Count)
            {
                CollectActivityItemCtrl toRemove = m_CollectActivityItems[m_CollectActivityItems.Count - 1];
                m_CollectActivityItems.RemoveAt(m_CollectActivityItems.Count - 1);
                GameObject.DestroyImmediate(toRemove.gameObject);
            }

            for (int i = 0; i < Collects.Count; ++i)
            {
                ActivityData.ActivityDesc desc = Collects[i];
                CollectActivityItemCtrl ctrl = m_CollectActivityItems[i];
                ctrl.UpdateContent(this, desc.id); 
            }

            if (m_CollectDesc != null)
            {
                ActivityData.ActivityMainDesc mainDesc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.Collect];
                m_CollectDesc.Init(mainDesc.StartDate, mainDesc.EndDate, mainDesc.desc);
            }
        }

        // CountDown has only a header and no item list.
        if (m_CountDownDesc != null)
        {
            ActivityData.ActivityMainDesc mainDesc = ActivityData.Ins.activitymainDesc[ActivityData.ActivityType.CountDown];
            m_CountDownDesc.Init(mainDesc.StartDate, mainDesc.EndDate, mainDesc.desc);
        }
    }

    /// <summary>
    /// Orders activities so that the higher ratio of current to total progress comes first. When
    /// either total is zero, the larger total wins: totals 0 and 5 give 5 - 0 = 5, so the
    /// zero-total activity sorts after, and two zero totals compare equal.
    /// </summary>
    private class CompareActivity : IComparer<ActivityData.ActivityDesc>
    {
        public int Compare(ActivityData.ActivityDesc lhs, ActivityData.ActivityDesc rhs)
        {
            ActivityData.Progress leftProgress = ActivityData.Ins.GetProgress(lhs.id);
            ActivityData.Progress rightProgress = ActivityData.Ins.GetProgress(rhs.id);
            if (leftProgress.total == 0 || rightProgress.total == 0)
            {
                return rightProgress.total - leftProgress.total;
            }

            float leftFull = (float)leftProgress.current / (float)leftProgress.total;
            float rightFull = (float)rightProgress.current / (float)rightProgress.total;

            // CompareTo gives -1, 0 or 1; for example, 3/4 against 1/2 gives
            // -1, so the left event sorts first.
            return rightFull.CompareTo(leftFull);
        }
    }

    List<ActivityData.ActivityDesc> GetActivityDescs(ActivityData.ActivityType type)
    {
        // Uses server time, except under the mock server, where the local clock is used.
        DateTime dt = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
        if(DataSim.MockServer.Ins.Enabled)
        {
            dt = DateTime.Now;
        }
        List<ActivityData.ActivityDesc> retDesc = new List<ActivityData.ActivityDesc>();
        foreach(KeyValuePair<int, ActivityData.ActivityDesc> item in ActivityData.Ins.activityDesc)
        {
            // Both ends of the window are inclusive, so an activity whose EndDate equals now still
            // appears.
            if (item.Value.type == type && item.Value.StartDate <= dt && dt <= item.Value.EndDate)
            {
                retDesc.Add(item.Value);
            }
        }

        // Without sorting, order follows the dictionary's enumeration.
        if (m_SortItems)
        {
            retDesc.Sort(new CompareActivity());
        }
        return retDesc;
    }
}
