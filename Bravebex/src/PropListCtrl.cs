/*
 * Shows a plain grid of PropItemCtrl cells for the PropItems list. When Dirty is raised, the next
 * OnUpdate, which also runs as the entrance begins, destroys the old cells, creates one cell per
 * record, resets a scroll view above the grid and clears the flag. The grid is repositioned on
 * every update.
 */
using IxvaZo;
using FendaTix;
using System.Collections.Generic;
using UnityEngine;

public class PropListCtrl : QsElementContainer{

    public GameObject m_GridGo;
    public GameObject m_PropItemPrefab;

    [HideInInspector]
    public List<PropItemCtrlData> PropItems = new List<PropItemCtrlData>();

    public BasePage HoldPage { get; set; }

    public bool Dirty{
        get { return m_Dirty; }
        set { m_Dirty |= value; }
    }

    public void Reset(){
        PropItems.Clear();
        // HoldPage is cleared as well, so callers must set it again after Reset.
        HoldPage = null;

        Dirty = true;
    }

    private bool m_Dirty = false;
    private List<PropItemCtrl> _PropItemCtrls = new List<PropItemCtrl>();

    private void RearrangeGems(){
        foreach (PropItemCtrl ic in _PropItemCtrls){
            NGUITools.Destroy(ic.gameObject);
        }
        _PropItemCtrls.Clear();

        for (int iItem = 0; iItem < PropItems.Count; ++iItem){
            GameObject itemCell = NGUITools.AddChild(m_GridGo, m_PropItemPrefab) as GameObject;
            PropItemCtrl itemCtrl = itemCell.GetComponent<PropItemCtrl>();
            _PropItemCtrls.Add(itemCtrl);

            
            // Reset leaves every display and click flag off, so cells here show only the icon,
            // frame, level and count, and clicks open no page.
            itemCtrl.Reset();
            itemCtrl.PropData = PropItems[iItem];
            itemCtrl.HoldPage = HoldPage; 

            itemCtrl.TriggerEnter();
        }

        // Searches the grid and all its ancestors for a scroll view.
        UIScrollView scrollView = m_GridGo.GetComponentInParent<UIScrollView>();
        if (scrollView != null){
            scrollView.ResetPosition();
        }
    }

    protected override void OnEnterBegin(){
        base.OnEnterBegin();
        OnUpdate();
    }

    protected override void OnUpdate(){
        base.OnUpdate();
        if (m_Dirty){
            RearrangeGems();

            m_Dirty = false;
        }

        UIGrid grid = m_GridGo.GetComponent<UIGrid>();
        grid.Reposition();
    }
}
