/*
 * Lays out a selectable inventory window of PropItemCtrl cells in rows. Callers fill ItemDataList,
 * may name m_DefaultSelectionItem and then raise Dirty. The next OnUpdate calls RearrangeGems,
 * which either reuses matching cells or rebuilds the rows, and then shows or hides the selection
 * mask. Each cell's clicks come back through OnSelectionChanged, which keeps only the clicked cell
 * selected and reports its data to m_SelectionChangeHandler.
 */
using IxvaZo;
using System;
using System.Collections.Generic;
using UnityEngine;
public class PropWindowCtrl : QsElementContainer{
    public delegate void SelectionChangeCallback(PropItemCtrlData gp);

    public GameObject m_GridGo;
    public GameObject m_AlignerPrefab;
    public GameObject m_PropItemPrefab;
    public GameObject m_SelectMaskGo;

    public bool m_ShowOperation;
    public bool m_ShowWearBy = true;
    public bool m_HightLightSelection = true;
    /// <summary>
    /// Applies only to the next rearrange and is then reset to null.
    /// </summary>
    public PropItemCtrlData m_DefaultSelectionItem;

    public List<PropItemCtrlData> ItemDataList = new List<PropItemCtrlData>();
    public SelectionChangeCallback m_SelectionChangeHandler;

    public bool Dirty {
        get { return m_Dirty; }
        set { m_Dirty |= value; }
    }

    public bool SelectMask{
        get{ return m_SelectMask;}
        set { 
            m_SelectMask= value;
            // Mask visibility is applied only in OnUpdate, so the dirty flag is what makes the
            // change appear.
            Dirty = true;
        }
    }

    public void OnSelectionChanged(System.Object sender){
        PropItemCtrl pic = sender as PropItemCtrl;

        // Selection is by cell identity, so only the clicked cell stays selected.
        foreach (PropItemCtrl ic in m_ActiveItems){
            if (pic == ic){
                ic.IsSelected = true;
            }
            else{
                ic.IsSelected = false;
            }
        }

        if (m_SelectionChangeHandler != null){
            m_SelectionChangeHandler(pic.PropData);
        }
    }

    /// <summary>
    /// Destroys both the cells and the row objects that held them.
    /// </summary>
    public void RemoveAllItems(){
        foreach (PropItemCtrl ic in m_ActiveItems){
            NGUITools.Destroy(ic.gameObject);
        }
        m_ActiveItems.Clear();

        foreach (GameObject go in m_ActiveAligners){
            NGUITools.Destroy(go);
        }
        m_ActiveAligners.Clear();
    }

    private bool m_Dirty = false;
    private bool m_SelectMask = false;
    private List<GameObject> m_ActiveAligners = new List<GameObject>();
    private List<PropItemCtrl> m_ActiveItems = new List<PropItemCtrl>();
    private void RearrangeGems(){
        // NOTE: assume that cells are displayed correctly, no need to rearrange
        bool rearrange = false;
        // Cells are reused only when the list has the same length and every position has the same
        // Number, WearBy and Prop reference; a stack dropping from 3 to 2 forces a full rebuild.
        // An empty list with no cells counts as matching.
        if (m_ActiveItems.Count == ItemDataList.Count){
            for (int iData = 0; iData < m_ActiveItems.Count; ++iData){
                PropItemCtrlData d1 = m_ActiveItems[iData].PropData;
                PropItemCtrlData d2 = ItemDataList[iData];
                if (d2.Number != d1.Number || d2.WearBy != d1.WearBy || d2.Prop != d1.Prop){
                    rearrange = true;
                    break;
                }
            }
        }
        else{
            rearrange = true;
        }

        if (!rearrange){
            for (int iData = 0; iData < m_ActiveItems.Count; ++iData){
                PropItemCtrlData d1 = m_ActiveItems[iData].PropData;
                PropItemCtrlData d2 = m_DefaultSelectionItem;
                // In the reuse path the default selection is matched field by field; a null
                // default leaves the current selections as they are.
                if (d2 != null){
                    if (d2.Number == d1.Number && d2.WearBy == d1.WearBy && d2.Prop == d1.Prop){
                        m_ActiveItems[iData].IsSelected = true;
                    }
                    else{
                        m_ActiveItems[iData].IsSelected = false;
                    }
                }
                // Forces each reused cell to redraw, for example to pick up changed selection.
                m_ActiveItems[iData].Dirty = true;
            }

            m_DefaultSelectionItem = null;
            return;
        }


        RemoveAllItems();



        UIGrid alignerGrid = m_AlignerPrefab.GetComponent<UIGrid>();
        // Row width comes from the aligner prefab's grid. Example: with maxPerLine 5, 12 items
        // start rows at cells 0, 5 and 10, giving rows of 5, 5 and 2.
        int cellPerLine = alignerGrid.maxPerLine;

        GameObject aligner = null;
        int cellCount = 0;
        foreach (PropItemCtrlData d in ItemDataList){
            if (cellCount % cellPerLine == 0){
                aligner = NGUITools.AddChild(m_GridGo, m_AlignerPrefab);
                m_ActiveAligners.Add(aligner);
            }

            GameObject itemCell = NGUITools.AddChild(aligner, m_PropItemPrefab) as GameObject;
            PropItemCtrl itemCtrl = itemCell.GetComponent<PropItemCtrl>();
            m_ActiveItems.Add(itemCtrl);

            itemCtrl.PropData = d;
            // Routing clicks to the window makes OnClicked skip its page popups.
            itemCtrl.PropEventHandler = OnSelectionChanged;
            itemCtrl.m_ShowWearBy = m_ShowWearBy;
            itemCtrl.m_ShowOperation = m_ShowOperation;
            itemCtrl.m_HightLightSelection = m_HightLightSelection;
            itemCtrl.m_ShowPropPickPageOnClick = false;
            // Unlike the reuse path, a rebuilt cell is selected only when it holds the very same
            // record object.
            if (d == m_DefaultSelectionItem){
                itemCtrl.IsSelected = true;
            }

            itemCtrl.TriggerEnter();
            cellCount++;
        }
        m_DefaultSelectionItem = null;      // reset it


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

            if (m_SelectMask){
                m_SelectMaskGo.SetActive(true);
            }
            else{
                m_SelectMaskGo.SetActive(false);
            }

            m_Dirty = false;
        }

        // Runs on every update so the rows stay aligned even when nothing was rebuilt.
        UIGrid grid = m_GridGo.GetComponent<UIGrid>();
        grid.Reposition();
    }
}
