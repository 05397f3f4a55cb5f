using UnityEngine;
using FendaTix;

/// <summary>
/// Shows what a combine (CombineDialog) made: the target of the combined source.
/// </summary>
public class CombineResultPage : BasePage
{
    /// <summary>
    /// Input given through SetCombineInfo before the page is entered. Refresh shows nothing while
    /// it is null.
    /// </summary>
    public class CombineInfo
    {
        public int SourceModelID;
        public int SourceModelCount;
    }

    public static CombineResultPage Ins;

    public UISprite m_ToSprite;
    public UISprite m_ToFrame;
    public UILabel m_ToName;
    public UILabel m_SourceNumLabel;

    private CombineInfo m_Info;

    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    public void SetCombineInfo(CombineInfo info)
    {
        m_Info = info;
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        Refresh(null);
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        if (m_Info == null)
            return;

        var sourceModel = ModelHub.Ins.GetModel<ICompSourceModel>(m_Info.SourceModelID);
        // The page shows the model the source combines into, found through CompTargetId. A missing
        // source or target leaves the widgets as they were.
        var target = sourceModel != null ? ModelHub.Ins.GetModel<IBaseModel>(sourceModel.CompTargetId) : null;
        if (target == null)
            return;

        m_ToSprite.spriteName = target.UISpriteName;
        m_ToFrame.spriteName = target.UIFrameName;
        m_ToName.text = target.Name;
        // Number of source models used, shown as given.
        m_SourceNumLabel.text = m_Info.SourceModelCount.ToString();
    }
}
