/*
 * Shows the result of a wipe-out: BattleDetailPage calls Reset, appends drop ids, counts and coin,
 * then pops this page with the field's ProtoID, and entering copies those values into the model
 * list and the coin label.
 */
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;

public class BattleWipeOutPage : BasePage
{
    [HideInInspector]
    public BattleField m_BattleAttached;
    public static BattleWipeOutPage Ins;
    public UILabel m_WipOutCoin;
    public ModelListCtrl m_ModelListCtrl;

    [HideInInspector]
    public List<int> m_Drops = new List<int>();
    [HideInInspector]
    public List<int> m_DropsNums = new List<int>();
    [HideInInspector]
    public int m_CoinGet;
    
    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    public override void OnEnter(BasePage.PageEvent p)
    {
        // IntParam 0 or -1 keeps the previously attached field.
        if (p != null && p.IntParam != 0 && p.IntParam != -1)
        {
            m_BattleAttached = ModelHub.Ins.GetModel<BattleField>(p.IntParam);
        }
        base.OnEnter(p);
    }

    public void Reset()
    {
        m_CoinGet = 0;
        m_Drops.Clear();
        m_DropsNums.Clear();
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        Refresh(null);
    }

    public override void Refresh(BasePage.PageEvent p)
    {
        base.Refresh(p);

        m_ModelListCtrl.Reset();
        m_ModelListCtrl.HoldPage = this;
        // Models and Counts are appended in the same order, so drop i goes with count i.
        m_ModelListCtrl.Models.AddRange(m_Drops);
        m_ModelListCtrl.Counts.AddRange(m_DropsNums);
        m_ModelListCtrl.Dirty = true;

        m_WipOutCoin.text = m_CoinGet.ToString();
    }
}
