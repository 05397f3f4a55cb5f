/*
 * Builds a grid of ModelItemCtrl cells from the parallel Models and Counts lists. Callers fill the
 * lists and then raise Dirty or call Reset. The next OnUpdate, which also runs as the entrance
 * begins, destroys every old cell, creates one prefab instance per model and resets a parent
 * scroll view. The grid is repositioned on every update, whether or not anything was rebuilt.
 */
using FendaTix;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelListCtrl : QsElementContainer{

    public GameObject m_GridGo;
    public GameObject m_PropItemPrefab;

    public bool m_ShowPropPickPageOnClick = false;
    public bool m_ShowPropInfoPageOnClick = false;

    public List<int> Models = new List<int>();

   
    /// <summary>
    /// May be shorter than Models; models past its end get a count of 0.
    /// </summary>
    public List<int> Counts = new List<int>();

    public BasePage HoldPage { get; set; }
    public bool Dirty{
        get { return m_Dirty; }
        set { m_Dirty |= value; }
    }
    public void Reset(){
        Models.Clear();
        Counts.Clear();

        Dirty = true;
    }

    /// <summary>
    /// Starts clean, so nothing is built until Reset is called or Dirty is set to true.
    /// </summary>
    private bool m_Dirty = false;
    private List<ModelItemCtrl> m_ActiveItems = new List<ModelItemCtrl>();
    
    private void RearrangeModels(){
        foreach(ModelItemCtrl ic in m_ActiveItems){
            NGUITools.Destroy(ic.gameObject);
        }
        m_ActiveItems.Clear();

        for(int iItem = 0; iItem < Models.Count; ++iItem ){
            GameObject itemCell = NGUITools.AddChild(m_GridGo, m_PropItemPrefab) as GameObject;
            ModelItemCtrl itemCtrl = itemCell.GetComponent<ModelItemCtrl>();
            m_ActiveItems.Add(itemCtrl);

            // Example with Models [5,7,9] and Counts [3,4], where model 5 is a singleton and 7 is
            // not: cell 0 gets 3, cell 1 gets 1, and cell 2 gets 0, so its badge is hidden.
            if (iItem < Counts.Count){
                IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(Models[iItem]);
                if (model != null && model.Singleton){
                    itemCtrl.Count = Counts[iItem];
                }
                else{
                    itemCtrl.Count = 1;
                }
            }
            else{
                itemCtrl.Count = 0;
            }
            itemCtrl.ModelId = Models[iItem];
            
            itemCtrl.HoldPage = HoldPage;
            itemCtrl.m_ShowPropInfoPageOnClick = m_ShowPropInfoPageOnClick;
            itemCtrl.m_ShowPropPickPageOnClick = m_ShowPropPickPageOnClick;

            itemCtrl.TriggerEnter();
        }

        // Only the grid's direct parent is checked for a scroll view.
        UIScrollView scrollView = m_GridGo.transform.parent == null ? 
            null : m_GridGo.transform.parent.GetComponent<UIScrollView>();
        if ( scrollView!= null){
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
            RearrangeModels();
            m_Dirty = false;
        }

        UIGrid grid = m_GridGo.GetComponent<UIGrid>();
        grid.Reposition();
    }

}
