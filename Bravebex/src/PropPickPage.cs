/*
 * Shows one pickable item and the battlefields it drops from. Refresh fills in the icon, name and
 * owned count. LoadBattleFieldItems then destroys the previous rows and adds one row per drop
 * battle id, picking a hard or normal prefab from the battlefield's mode. OnEnter first puts the
 * clipped scroll area back where it was at Awake, so each visit starts from the top.
 */
using System;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;

public class PropPickPage : BasePage
{
    public UISprite m_PropSprite;
    public UISprite m_PropFrame;
    public UILabel m_PropName;
    public UILabel m_PropNums;
    public UIGrid m_UIGrid;
    public UIPanel m_ClipPanel;
    public UIScrollView m_ScrollView;
    public GameObject m_BattleFieldNormal;
    public GameObject m_BattleFieldHard;
    public string m_NumFormat;

    [HideInInspector]
    public int m_PropId;
    [HideInInspector]
    public string m_CustomText;
    
    public static PropPickPage Ins;

    /// <summary>
    /// Clip panel position captured in Awake; OnEnter restores it along with a zero clip offset.
    /// </summary>
    private Vector3 m_ClipPanelPosition;

    /// <summary>
    /// Rows created by the last load, kept so the next load destroys exactly those before
    /// rebuilding.
    /// </summary>
    private List<BattleFieldItemCtrl> _BFCtrls = new List<BattleFieldItemCtrl>();

    public override void Awake()
    {
        base.Awake();

        // for static ref
        Ins = this;
        m_ClipPanelPosition = m_ClipPanel.transform.localPosition;
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        m_ClipPanel.transform.localPosition = m_ClipPanelPosition;
        m_ClipPanel.clipOffset = Vector2.zero;
        IPickableModel propModel = null;
        if (p != null)
        {
            propModel = ModelHub.Ins.GetModel<IPickableModel>(p.IntParam);
            // An id with no pickable model is ignored, and the previous or restored id stays.
            if (propModel != null)
            {
                m_PropId = p.IntParam;
            }
        }
        Refresh(null);
        m_ScrollView.ResetPosition();
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();
        m_CustomText = string.Empty;
    }

    public override string PageSave()
    {
        string str = base.PageSave();
        str += m_PropId.ToString();
        str += ",";
        return str;
    }

    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);
        int end = str.IndexOf(',', start);
        // Same layout as the detail page: the id and a comma after the base page's data, with the
        // index past the comma returned.
        m_PropId = int.Parse(str.Substring(start, end - start));
        return end + 1;
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        // left side
        var pickableModel = ModelHub.Ins.GetModel<IPickableModel>(m_PropId);
        if (pickableModel == null)
            return;
        // The pickable model is expected to also be an IBaseModel, since its sprite names are read
        // through that interface.
        var model = pickableModel as IBaseModel;
        m_PropSprite.spriteName = model.UISpriteName;
        m_PropFrame.spriteName = model.UIFrameName;
        m_PropName.text = ModelHub.Ins.GetName(m_PropId);
        m_PropNums.text = string.Format(m_NumFormat, Player.Ins.Asset.Count(m_PropId));

        LoadBattleFieldItems();
    }

    private void LoadBattleFieldItems()
    {
        // clear previous window
        foreach (var ctrl in _BFCtrls)
        {
            NGUITools.Destroy(ctrl.gameObject);
        }
        _BFCtrls.Clear();

        // add battlefield tips
        var propModel = ModelHub.Ins.GetModel<IPickableModel>(m_PropId);
        foreach (int battleId in propModel.DropBattleIds)
        {
            GameObject go = null;
            BattleField battleField = ModelHub.Ins.GetModel<BattleField>(battleId);
            // Mode id 100002 selects the hard-mode row prefab; every other mode uses the normal
            // one.
            if (battleField.ModeId == 100002)
                go = NGUITools.AddChild(m_UIGrid.gameObject, m_BattleFieldHard);
            else
                go = NGUITools.AddChild(m_UIGrid.gameObject, m_BattleFieldNormal);
            BattleFieldItemCtrl item = go.GetComponent<BattleFieldItemCtrl>();
            _BFCtrls.Add(item);
            // Each row gets its page and its battlefield so it can display and act on that battle.
            item.m_HoldPage = this;
            item.m_BattleAttached = battleField;
        }
        // Lays out the newly added rows in the grid.
        m_UIGrid.Reposition();
    }

}
