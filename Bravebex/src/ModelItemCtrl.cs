/*
 * Displays one item model as an icon, a frame and an optional count, and redraws lazily. Setting
 * ModelId or Count to a new value raises a dirty flag. Start and every OnUpdate call Refresh,
 * which reloads the visuals from ModelHub only while that flag is set and then clears it. A click
 * can open a pick page or an info page on the holding page, keyed by the model id.
 */
using FendaTix;
using UnityEngine;

public class ModelItemCtrl : QsElementWithTweener{
    public UISprite m_Sprite;
    public UISprite m_Frame;
    public UILabel m_LabelCount;
    public UIButton m_Button;

    public bool m_ShowPropPickPageOnClick = false;
    public bool m_ShowPropInfoPageOnClick = false;

    public bool Dirty {
        get { return m_Dirty; }
        // OR-ing means that assigning false never cancels a pending redraw; only Refresh resets
        // the flag.
        set { m_Dirty |= value; }
    }
    public int ModelId {
        get { return _ModelId; }
        set {
            if (_ModelId != value) {
                m_Dirty = true;
                _ModelId = value;
            }
        }
    }
    public int Count {
        get { return _Count; }
        set {
            if (_Count != value) {
                m_Dirty = true;
                _Count = value;
            }
        }
    }
    public BasePage HoldPage { get; set; }

    private int _Count = 0;
    private bool m_Dirty = true;
    /// <summary>
    /// -1 is the starting id, so the first assignment of any other id marks the item dirty.
    /// </summary>
    private int _ModelId = -1;

    public override void Awake(){
        base.Awake();
        m_Button.onClick.Add(new EventDelegate(OnClicked));
    }

    protected virtual void Refresh(){
        if (m_Dirty){
            FendaTix.IBaseModel baseModel = FendaTix.ModelHub.Ins.GetModel<FendaTix.IBaseModel>(ModelId);
            if (baseModel != null){
                m_Sprite.spriteName = baseModel.UISpriteName;
                m_Frame.spriteName = baseModel.UIFrameName;
                if (m_LabelCount != null){
                    // The count badge shows only for countable models with a positive count, so a
                    // count of 0 hides it.
                    if (baseModel is FendaTix.ICountableModel && _Count > 0){
                        m_LabelCount.gameObject.SetActive(true);
                        m_LabelCount.text = _Count.ToString();
                    }
                    else{
                        m_LabelCount.gameObject.SetActive(false);
                    }
                }
            }
            else{
                // For an unknown model id the icon is blanked and a "Default" frame is shown; the
                // count label is left as it was.
                m_Sprite.spriteName = string.Empty;
                m_Frame.spriteName = "Default";
            }

            m_Dirty = false;
        }
    }

    public override void Start(){
        base.Start();
        Dirty = true;
        Refresh();
    }

    protected override void OnUpdate(){
        base.OnUpdate();
        Refresh();
    }

    public virtual void OnClicked(){
        if(HoldPage != null){
            // The pick page wins when both flags are set; without a HoldPage, clicks do nothing.
            if(m_ShowPropPickPageOnClick){
                HoldPage.PageManager.PopUp(PropPickPage.Ins, new BasePage.PageEvent(ModelId));
            }
            else if(m_ShowPropInfoPageOnClick){
                HoldPage.PageManager.PopUp(PropInfoPage.Ins, new BasePage.PageEvent(ModelId));
            }
        }
    }
}
