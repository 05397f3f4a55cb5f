/*
 * A page that shows one tab's content at a time and hides the others. The active tab index is
 * saved and restored through PageSave and PageLoad. Tabs are chosen by button clicks routed to
 * TabClickCallback, or by the PageEvent's IntParam on enter and refresh. Subclasses can gate tabs
 * with CanEnterTab and react through OnTabSwitched and OnTabReenter.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabbedPage : BasePage
{
    [System.Serializable]
    public struct PageTab
    {
        public TabButton Tab;
        public QsElementContainer Content;
    }
    public int m_DefaultTabIndex;
    public List<PageTab> m_Tabs;
    protected int m_ActiveTabIndex = -1;

    public override string PageSave()
    {
        string data = base.PageSave();
        // Appends the index and a comma after the base data; PageLoad must read the fields in this
        // same order.
        data += m_ActiveTabIndex.ToString();
        data += ",";
        return data;
    }

    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);
        int pos = str.IndexOf(',', start);
        // Parses up to the next comma, for example "2," gives 2. It returns the position just past
        // the comma for any further reader.
        m_ActiveTabIndex = int.Parse(str.Substring(start, pos - start));
        m_DefaultTabIndex = m_ActiveTabIndex;
        return pos + 1;
    }

    public override void Awake()
    {
        foreach (PageTab tab in m_Tabs)
        {
            // Gives each button a back-reference to this page before the base Awake runs.
            tab.Tab.m_HoldPage = this;
        }
        base.Awake();
    }

    // Tab button clicked.
    public void TabClickCallback(TabButton sender)
    {
        for (int i = 0; i < m_Tabs.Count; i++)
        {
            if (m_Tabs[i].Tab == sender)
            {
                if (i == m_ActiveTabIndex)
                {
                    // Reenter. 
                    OnTabReenter(i);
                    // Hack: Re-activate tab container, in case the tab's content is self-assembling.
                    ActivateTab(i);
                    Refresh(null);
                }
                else if (CanEnterTab(i))
                {
                    // Enter new tab.
                    OnTabSwitched(m_ActiveTabIndex, i);
                    ActivateTab(i);
                    Refresh(null);
                }
                // Stops at the first matching button. A click on a tab that CanEnterTab refuses
                // does nothing.
                break;
            }
        }
    }

    protected void ActivateTab(int tabIndex)
    {
        m_ActiveTabIndex = tabIndex;
        // Keeping the default equal to the active tab makes later enters and saves reuse the last
        // tab.
        m_DefaultTabIndex = tabIndex;
        for (int i = 0; i < m_Tabs.Count; i++)
        {
            if (i == tabIndex)
            {
                m_Tabs[i].Tab.IsActiveTab = true;
                if (m_Tabs[i].Content != null)
                {
                    m_Tabs[i].Content.gameObject.SetActive(true);
                    // Only the selected tab's content is activated and told to enter. Tabs without
                    // content just update the button state.
                    m_Tabs[i].Content.TriggerEnter();
                }
            }
            else
            {
                m_Tabs[i].Tab.IsActiveTab = false;
                if (m_Tabs[i].Content != null)
                    m_Tabs[i].Content.gameObject.SetActive(false);
            }
        }
    }

    public override void OnEnter(PageEvent p)
    {
        int enterTab = GetEnterTab(p);
        // The switch is reported from the default index, which mirrors the last active tab, rather
        // than from m_ActiveTabIndex.
        OnTabSwitched(m_DefaultTabIndex, enterTab);
        ActivateTab(enterTab);
        base.OnEnter(p);
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        // A null event, as passed by TabClickCallback, refreshes without changing the tab.
        if (p != null)
        {
            int enterTab = GetEnterTab(p);
            OnTabSwitched(m_DefaultTabIndex, enterTab);
            ActivateTab(enterTab);
        }
    }

    protected virtual int GetEnterTab(PageEvent p)
    {
        int enterTab = -1;
        if (p != null)
        {
            // An out-of-range or negative IntParam falls back to the default tab.
            if (p.IntParam >= 0 && p.IntParam < m_Tabs.Count)
                enterTab = p.IntParam;
        }
        if (enterTab == -1)
        {
            enterTab = m_DefaultTabIndex;
        }
        if(!CanEnterTab(enterTab))
        {
            // The tab is still returned even if it cannot be entered; only an error is logged.
            Debuger.LogError("Tabbed page tab not enterable");
        }
        return enterTab;
    }

    protected virtual bool CanEnterTab(int tabIdx)
    {
        // Override this.
        return true;
    }

    protected virtual void OnTabSwitched(int fromIdx, int toIdx)
    {
        // Override this.
    }

    protected virtual void OnTabReenter(int tabIdx)
    {
        // Override this.
    }
}
