/*
 * Defines the display record for one owned property and the cell that draws it. PropItemCtrlData
 * takes a snapshot of the wearer and stack count from an IGameProperty. PropItemCtrl holds one
 * such record and, using flags set by its list, overlays selection, the wearer's name, the level,
 * a combine hint and a count. All visual changes go through a dirty flag: setters raise it, and
 * Refresh, which runs at Start and on each OnUpdate, hides every overlay and rebuilds only those
 * that apply.
 */
using IxvaZo;
using FendaTix;
using System;
using UnityEngine;

public class PropItemCtrlData{
    /// <summary>
    /// -1 marks an unworn property in WearBy; the first constructor also uses -1 as the Number of
    /// uncountable properties.
    /// </summary>
    public const int NotWearByConst = -1;

    public IGameProperty Prop;
    public int WearBy = 0;
    public int Number = 1;

    public PropItemCtrlData(IGameProperty p){
        Prop = p;
        // Only equipment records a wearer; the cast assumes that Equip data is always EquipData.
        if(p.DataType == QsType.Equip){
            IxvaZo.EquipData equip = p as EquipData;
            WearBy = equip.WearBy;
        }
        else{
            WearBy = NotWearByConst;
        }

        // The stack size comes from ICountable; anything else gets -1, which hides the count badge
        // in PropItemCtrl.Refresh.
        IxvaZo.ICountable countable = p as IxvaZo.ICountable;
        if (countable != null){
            Number = countable.Number;
        }
        else{
            Number = -1;
        }
    }

    /// <summary>
    /// Takes the values as given, so callers can build records that differ from the property's live
    /// state.
    /// </summary>
    public PropItemCtrlData(IGameProperty prop, int wearby, int number){
        Prop = prop;
        WearBy = wearby;
        Number = number;
    }

   public bool IsWore(){
        return WearBy != NotWearByConst;
    }
}

public class PropItemCtrl : QsElementWithTweener{
    public delegate void OnChangeCallback(object sender);
    /// <summary>
    /// Chooses which selection overlay Refresh turns on: a highlight frame or a darkening check
    /// mask.
    /// </summary>
    public enum SelectionStyle{
        HightLight,
        Check,
    }

    public GameObject m_WearByGo;
    public UISprite m_WearByMask;
    public UILabel m_WearByLabel;

    public GameObject m_OperationGo;
    public UILabel m_OperationLabel;

    public GameObject m_SelectionHLGo;
    public UISprite m_SelectionHLSprite;
    public GameObject m_SelectionCheckGo;
    public UISprite m_SelectionCheckMask;

    public GameObject m_NumberGo;
    public UILabel m_NumberLabel;

    public GameObject m_LevelGo;
    public UILabel m_LevelLabel;

    public UISprite m_PropSprite;
    public UISprite m_PropFrame;
    public UIButton m_Button;

    public SelectionStyle m_SelectionStyle;

    public bool m_ShowOperation;
    public bool m_ShowWearBy = false;
    public bool m_HightLightSelection = false;

    public bool m_ShowPropPickPageOnClick = false;
    public bool m_ShowPropInfoPageOnClick = false;

    /// <summary>
    /// Text shown on the operation label when a gem or fragment can be combined.
    /// </summary>
    public string m_EnoughForCompsition = "Combine"; // word for label

    /// <summary>
    /// When set, replaces the page-popup behaviour of OnClicked; PropWindowCtrl uses it for
    /// selection.
    /// </summary>
    public OnChangeCallback PropEventHandler;

    #region Get/Set

    /// <summary>
    /// 标记为脏。值为True
    /// </summary>
    public bool Dirty{
        get { return m_Dirty; }
        set { m_Dirty |= value; }
    }
    public PropItemCtrlData PropData{
        get { return _PropData; }
        set { 
            _PropData = value;
            Dirty = true; 
        }
    }
    public BasePage HoldPage { 
        get { return m_HoldPage;  }
        set { 
            m_HoldPage = value;
            Dirty = true;
        }
    }
    public bool IsSelected { 
        get { return m_IsSelected; }
        set {
            // Only a real change marks the cell dirty, so assigning the same value again causes no
            // redraw.
            if (value != m_IsSelected){
                Dirty = true;
                
            }
            
            m_IsSelected = value;
        }
    }
    #endregion

    #region Private Fields

    private PropItemCtrlData _PropData;
    protected BasePage m_HoldPage;
    protected bool m_IsSelected = false;
    protected bool m_Dirty = true;
    #endregion

    #region Code

    public override void Awake(){
        base.Awake();
        m_Button.onClick.Add(new EventDelegate(OnClicked));
        // This runs during instantiation, so a list must set display flags after the cell exists;
        // flags set before this point are cleared here.
        Reset();
    }



    /// <summary>
    /// Hides all overlays and turns every display and click flag off; the icon and the data are
    /// kept.
    /// </summary>
    public void Reset(){
        m_WearByGo.SetActive(false);
        m_OperationGo.SetActive(false);
        m_NumberGo.SetActive(false);
        m_LevelGo.SetActive(false);
        m_SelectionHLGo.SetActive(false);
        m_SelectionCheckGo.SetActive(false);

        m_ShowWearBy = false;
        m_ShowOperation = false;
        m_HightLightSelection = false;
        m_ShowPropPickPageOnClick = false;
        m_ShowPropInfoPageOnClick = false;
    }


    private void Refresh(){
        if (!m_Dirty)
            return;

        // Every overlay is hidden first so that stale overlays from earlier data never survive a
        // redraw.
        m_WearByGo.SetActive(false);
        m_OperationGo.SetActive(false);
        m_NumberGo.SetActive(false);
        m_LevelGo.SetActive(false);
        m_SelectionHLGo.SetActive(false);
        m_SelectionCheckGo.SetActive(false);

        m_PropSprite.spriteName = string.Empty;
        m_PropFrame.spriteName = "Default";

        if (_PropData != null) {
            m_PropSprite.spriteName = _PropData.Prop.UISpriteName;
            m_PropFrame.spriteName = _PropData.Prop.UIFrameName;

            if (IsSelected){
                if (m_SelectionStyle == SelectionStyle.HightLight){
                    m_SelectionHLGo.SetActive(IsSelected);
                    // Frames whose names start with "Chip" get chip-shaped overlay sprites; all
                    // other frames get the regular variant.
                    m_SelectionHLSprite.spriteName = _PropData.Prop.UIFrameName.StartsWith("Chip") ? "Chip_HL" : "Frame_HL";
                }
                else if(m_SelectionStyle == SelectionStyle.Check){
                    m_SelectionCheckGo.SetActive(true);
                    m_SelectionCheckMask.spriteName = _PropData.Prop.UIFrameName.StartsWith("Chip") ? "Chip_Dk" : "Frame_Dk";
                }
            }
            if (m_ShowWearBy && _PropData.IsWore()) {
                // The wearer id is looked up in the player's assets; if no knight is found, no
                // wearer overlay is shown.
                IxvaZo.KnightData data = IxvaZo.Player.Ins.Asset.GetObject<KnightData>(_PropData.WearBy);
                if (data != null) {
                    m_WearByGo.SetActive(true);
                    m_WearByMask.spriteName = _PropData.Prop.UIFrameName.StartsWith("Chip") ? "Chip_Dk" : "Frame_Dk";
                    m_WearByLabel.text = data.Name;
                }
            }

            // Update level label
            if (_PropData.Prop.DataType == QsType.Equip){
                IxvaZo.EquipData data = _PropData.Prop as IxvaZo.EquipData;
                m_LevelGo.SetActive(true);
                // Equipment levels are shown one higher than stored (a stored 0 shows "Lv1"),
                // while gem levels are shown as stored.
                m_LevelLabel.text = "Lv" + (data.Level + 1).ToString();
            }
            else if(_PropData.Prop.DataType == QsType.Gem){
                IxvaZo.GemData data = _PropData.Prop as IxvaZo.GemData;
                m_LevelGo.SetActive(true);
                m_LevelLabel.text = "Lv" + data.Level.ToString();

                // A worn gem never shows the combine hint, whereas fragments have no wearer check.
                if (m_ShowOperation && !_PropData.IsWore() && data.EnoughForComposition()){
                    m_OperationGo.SetActive(true);
                    m_OperationLabel.text = m_EnoughForCompsition;
                }
            }
            else if (_PropData.Prop.DataType == QsType.Fragment){
                IxvaZo.FragmentData data = _PropData.Prop as IxvaZo.FragmentData;

                if (m_ShowOperation && data.EnoughForComposition()){
                    m_OperationGo.SetActive(true);
                    m_OperationLabel.text = m_EnoughForCompsition;
                }
            } 

            // The count shows whenever Number is not -1, so a record built with 0 shows "0".
            if (_PropData.Number != PropItemCtrlData.NotWearByConst){
                m_NumberGo.SetActive(true);
                m_NumberLabel.text = _PropData.Number.ToString();
            }
        }

        m_Dirty = false;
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

    #endregion

    public virtual void OnClicked(){
        // The handler takes priority, then the pick page, then the info page; both pages need a
        // holding page.
        if (PropEventHandler != null){
            PropEventHandler(this);
        }
        else if (m_ShowPropPickPageOnClick && m_HoldPage != null) {
            m_HoldPage.PageManager.PopUp(PropPickPage.Ins, new BasePage.PageEvent(_PropData.Prop.ProtoID));
        }
        else if (m_ShowPropInfoPageOnClick && m_HoldPage != null){
            m_HoldPage.PageManager.PopUp(PropInfoPage.Ins, new BasePage.PageEvent(_PropData.Prop.ProtoID));
        }
    }
}
