/*
 * Shows a combine from a source item into its target, either a gem or an equip. The caller sets
 * the static s_SourceId. Refresh looks up the source and its CompTargetId, fills icons, frames,
 * names and the title, and reads the coin cost and source count from the target's CompSources.
 * Confirming runs OpGemCombine or OpEquipCombine and waits on it through the page manager. On
 * success it passes the source id and the count shown on screen to CombineResultPage and switches
 * to that page.
 */
using UnityEngine;
using FendaTix;
using IxvaZo;

public class CombineDialog : BasePage
{

    /// <summary>
    /// Stays -1 until a caller sets it; Refresh returns early when the lookup finds no model.
    /// </summary>
    public static int s_SourceId = -1;
    public UISprite m_FromSprite;
    public UISprite m_FromFrame;
    public UISprite m_ToSprite;
    public UISprite m_ToFrame;
    public UILabel m_CoinCostLabel;
    public UILabel m_SourceNumLabel;
    public UILabel m_FromName;
    public UILabel m_ToName;
    public UILabel m_Title;
    public string m_GemText;
    public string m_EquipText;
    
    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Dirty)
        {
            Refresh(null);
            m_Dirty = false;
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        Refresh(null);
        Dirty = true;
    }

    public void OnComfirm()
    {
        // Both operations are built with the target id, not the source id.
        var compSrcModel = ModelHub.Ins.GetModel<ICompSourceModel>(s_SourceId);
        var targetModel = ModelHub.Ins.GetModel<IBaseModel>(compSrcModel.CompTargetId);
        // A target that is neither Gem nor Equip starts no operation.
        if(targetModel != null)
        {
            if (targetModel.DataType == QsType.Gem)
            {
                var op = new OpGemCombine(compSrcModel.CompTargetId);
                op.Execute();
                m_PageManager.WaitOperation(op, OnCombineDone, true);
            }else if(targetModel.DataType == QsType.Equip)
            {
                var op = new OpEquipCombine(compSrcModel.CompTargetId);
                op.Execute();
                m_PageManager.WaitOperation(op, OnCombineDone, true);
            }
        }
    }

    private void OnCombineDone(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            CombineResultPage.CombineInfo info = new CombineResultPage.CombineInfo();
            info.SourceModelID = s_SourceId;
            // Reads back the count that Refresh wrote to the label, so int.Parse needs that label
            // to hold a plain integer.
            info.SourceModelCount = int.Parse(m_SourceNumLabel.text);

            CombineResultPage.Ins.SetCombineInfo(info);
            m_PageManager.SwitchTo(CombineResultPage.Ins, new PageEvent(2));
        }
        else
        {
            // Failure goes to HandleCommonException with the same callback.
            HandleCommonException(op, OnCombineDone);
            return;
        }
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);

        var sourceModel = ModelHub.Ins.GetModel<ICompSourceModel>(s_SourceId);
        // The target is looked up only when the source exists, so both nulls lead to the early
        // return.
        var targetModel = sourceModel != null ? ModelHub.Ins.GetModel<ICompTargetModel>(sourceModel.CompTargetId) : null;
        if(sourceModel == null || targetModel == null)
        {
            return;
        }

        var src = sourceModel as IBaseModel;
        var target = targetModel as IBaseModel;

        m_FromSprite.spriteName = src.UISpriteName;
        m_FromFrame.spriteName = src.UIFrameName;
        m_ToSprite.spriteName = target.UISpriteName;
        m_ToFrame.spriteName = target.UIFrameName;

        m_FromName.text = src.Name;
        m_ToName.text = target.Name;

        // Any type other than Equip gets the gem title.
        if(target.DataType == QsType.Equip)
        {
            m_Title.text = m_EquipText;
        }else{
            m_Title.text = m_GemText;
        }


        // A Currency source sets the coin cost, and any other source sets the source count. With
        // sources coin x500 and gem x3, the labels read "500" and "3". If there are two
        // non-currency sources, the last one wins.
        foreach(var comp in targetModel.CompSources)
        {
            IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(comp.SrcProtoID);
            if(model.DataType == QsType.Currency)
            {
                m_CoinCostLabel.text = comp.SrcCount.ToString();
            }else{
                m_SourceNumLabel.text = comp.SrcCount.ToString();
            }
        }
    }
}
