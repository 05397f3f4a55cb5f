/*
 * Bag screen with five tabs: equips, gems, fragments, soul stones and materials. Switching tab
 * rebuilds the window's item list from the player's assets, sorts it and picks the selection to
 * show. Selection changes from the window come back through OnSelectionChange, which only marks
 * the page dirty, so the next OnUpdate calls Refresh. Refresh fills the bag count, the preview,
 * combine and sell blocks for SelectedPropData, and the two event sprites. The combine, sell and
 * upgrade buttons check the selection first, then open dialogs, send a sell operation or push the
 * upgrade page.
 */
using System;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

/// <summary>
/// Global state: Prop Bag
/// </summary>
public class PropBagPage : TabbedPage
{
    public UnityEngine.GameObject m_PropBlock;
    public PropPreviewCtrl m_PropPreviewCtrl; 
    public UnityEngine.GameObject m_CombineBlockGo;
    public UILabel m_CombineCostLabel;
    public UILabel m_CombineNumberLabel;
    
    /// <summary>
    /// Prop is equipped by knight.
    /// </summary>
    public UnityEngine.GameObject m_GemEquipedGo;
    public UILabel m_GemWearByLabel;
    public UnityEngine.GameObject m_GemUnCombinableGo;

    public PropWindowCtrl m_PropWindowCtrl;

    /// <summary>
    /// Popped up by OnClickCombine once a combination is predicted to succeed.
    /// </summary>
    public BasePage m_GemCombineDialog;

    public UnityEngine.GameObject m_EquipBlock;
    public UnityEngine.GameObject m_EquipSellGo;
    public UnityEngine.GameObject m_EquipUpgradeGo;
    public EquipPreviewCtrl m_EquipPreview;
    public UILabel m_EquipSellPrice;

    public UILabel m_EquipCountLabel;
    public UILabel m_BagEmptyLabel;

    /// <summary>
    /// Each is enabled when at least one item of its kind can be combined right now.
    /// </summary>
    public UISprite m_GemEvent;
    public UISprite m_FragmentEvent;

    /// <summary>
    /// The selected prop when this page get refreshed.
    /// Stored in order to restore selection memory 
    /// when rebuilding window items.
    /// </summary>
    private PropItemCtrlData SelectedPropData = null;

    public string m_NumberDescText = "You have {0} copies";
    public string m_WearEquipCouldNotBeSold = "Wear equip could not be sold";
    public string m_WearGemCouldNotBeCombined = "Wear gem could not be combined";
    /// <summary>
    /// The {0} placeholder receives the sold item's name.
    /// </summary>
    public string m_TipsText = "{0} sold!";
    public string m_BagEmptyNoEquipText = "No equip got yet";
    public string m_BagEmptyNoGemText = "No gem got yet";
    public string m_BagEmptyNoSoulStoneText = "No soulstone got yet";
    public string m_BagEmptyNoFragmentText = "No fragment got yet";
    public string m_BagEmptyNoMaterialText = "No material got yet";

    public static PropBagPage Ins;

    public AudioItem m_SellSound;

    public override void Awake()
    {
        base.Awake();

        PropBagPage.Ins = this;
        // Marking dirty here makes the first OnUpdate refresh the page.
        m_PropWindowCtrl.m_SelectionChangeHandler = OnSelectionChange;
        this.Dirty = true;
    }

    private void OnSelectionChange(PropItemCtrlData data)
    {
        // The redraw is deferred to OnUpdate through the dirty flag instead of happening here.
        SelectedPropData = data;
        this.Dirty = true;
    }

    private void RebuildWindowItems(int tabIndex)
    {
        // Clearing first keeps items from the previous tab from piling up. The empty label is then
        // set only when the chosen tab yields nothing.
        this.m_PropWindowCtrl.ItemDataList.Clear();

        m_BagEmptyLabel.text = string.Empty;
        switch (tabIndex) {
        case 0:{
            // Equips
            List<IGameProperty> props = Player.Ins.Asset.GetObjects(QsType.Equip);
            foreach (IGameProperty prop in props) {
                m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(prop));
            }
            // Equip order is worn items first, then higher quality, then higher level, then lower
            // slot id. Example: a worn quality-2 item comes before an unworn quality-5 one, and
            // between two unworn quality-4 items, level 10 comes before level 8.
            m_PropWindowCtrl.ItemDataList.Sort(
                delegate(PropItemCtrlData t0, PropItemCtrlData t1) {
                    EquipData prop0 = t0.Prop as EquipData;
                    EquipData prop1 = t1.Prop as EquipData;
                    // Wore items should be put before unwore items
                    if (prop0.IsWore != prop1.IsWore) {
                        return prop0.IsWore ? -1 : 1;
                    }

                    if (prop0.Quality != prop1.Quality) {
                        // Negating CompareTo gives descending order.
                        return -prop0.Quality.CompareTo(prop1.Quality);
                    }

                    if (prop0.Level != prop1.Level) {
                        return -prop0.Level.CompareTo(prop1.Level);
                    }

                    if (prop0.EquipSlotId != prop1.EquipSlotId) {
                        return prop0.EquipSlotId.CompareTo(prop1.EquipSlotId);
                    }

                    return 0;
                });

            m_EquipBlock.SetActive(true);
            m_PropBlock.SetActive(false);
            if (m_PropWindowCtrl.ItemDataList.Count == 0) {
                m_BagEmptyLabel.text = m_BagEmptyNoEquipText;
            }
        }
        break;
        case 1:{
            // Gems
            List<IGameProperty> gems = Player.Ins.Asset.GetObjects(QsType.Gem);
            foreach (IGameProperty gem in gems) {
                ICountable cGem = gem as ICountable;
                if (cGem.Number > 0) {
                    m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(gem));
                }
            }

            foreach (KnightData knight in Player.Ins.Asset.Knights) {
                for (int slotId = 0; slotId < knight.NumGemSlot; slotId++) {
                    // Slots holding SlotEmptyId are skipped, and so are ids that no asset resolves
                    // to.
                    if (knight.GemSlotLocal[slotId] != knight.SlotEmptyId) {
                        IGameProperty gemObj = Player.Ins.Asset.GetObject<IGameProperty>(
                            knight.GemSlotLocal[slotId]);
                        if (null != gemObj) {
                            m_PropWindowCtrl.ItemDataList.Add(
                                new PropItemCtrlData(gemObj, knight.ProtoID, -1));
                        }
                    }
                }
            }

            m_PropWindowCtrl.ItemDataList.Sort(
                delegate(PropItemCtrlData t0, PropItemCtrlData t1) {
                    GemData prop0 = t0.Prop as GemData;
                    GemData prop1 = t1.Prop as GemData;

                    // Entries are ordered by WearBy descending. Entries with equal WearBy then go
                    // by gem slot id ascending, then by level descending.
                    if (t0.WearBy != t1.WearBy) {
                        // Wore items order before their kinds in the slots
                        return -t0.WearBy.CompareTo(t1.WearBy);
                    }

                    if (prop0.GemSlotId != prop1.GemSlotId) {
                        return prop0.GemSlotId.CompareTo(prop1.GemSlotId);
                    }

                    if (prop0.Level != prop1.Level) {
                        return -prop0.Level.CompareTo(prop1.Level);
                    }

                    return 0;
                });
            m_EquipBlock.SetActive(false);
            m_PropBlock.SetActive(true);
            if (m_PropWindowCtrl.ItemDataList.Count == 0) {
                m_BagEmptyLabel.text = m_BagEmptyNoGemText;
            }
        }
        break;
        case 2:{
            // Fragment
            List<IGameProperty> fragments = Player.Ins.Asset.GetObjects(QsType.Fragment);
            foreach (IGameProperty fragment in fragments) {
                ICountable cFrag = fragment as ICountable;
                if (cFrag.Number > 0) {
                    m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(fragment));
                }
            }

            m_PropWindowCtrl.ItemDataList.Sort(
                delegate(PropItemCtrlData t0, PropItemCtrlData t1) {
                    FragmentData prop0 = t0.Prop as FragmentData;
                    FragmentData prop1 = t1.Prop as FragmentData;
                    // Fragments that can already be composed come first. Among the rest, the tag
                    // Gem comes before every other tag, and other tags are compared as strings.
                    bool enough0 = prop0.EnoughForComposition();
                    bool enough1 = prop1.EnoughForComposition();
                    if (enough0 != enough1) {
                        return enough0 ? -1 : 1;
                    }

                    if (!prop0.Tag.Equals(prop1.Tag)) {
                        if (prop0.Tag.Equals("Gem")) {
                            return -1;
                        } else if (prop1.Tag.Equals("Gem")) {
                            return 1;
                        }
                        return prop0.Tag.CompareTo(prop1.Tag);
                    } else {
                        // Within one tag, higher ColorGrade comes first. Gem fragments then go by
                        // ProtoID descending and all others by ProtoID ascending; for example, gem
                        // fragments 105 and 102 sort as 105, 102.
                        if (prop0.ColorGrade != prop1.ColorGrade) {
                            return -prop0.ColorGrade.CompareTo(prop1.ColorGrade);
                        }
                        if (prop0.Tag.Equals("Gem") && prop1.Tag.Equals("Gem")) {
                            return -prop0.ProtoID.CompareTo(prop1.ProtoID);
                        }
                        return prop0.ProtoID.CompareTo(prop1.ProtoID);
                    }
                });

            m_EquipBlock.SetActive(false);
            m_PropBlock.SetActive(true);
            if (m_PropWindowCtrl.ItemDataList.Count == 0) {
                m_BagEmptyLabel.text = m_BagEmptyNoFragmentText;
            }
        }
        break;
        case 3:{
            // Soul stones with a positive count are kept in the order GetObjects returns them,
            // unsorted.
            List<IGameProperty> stones = Player.Ins.Asset.GetObjects(QsType.SoulStone);
            foreach (IGameProperty stone in stones) {
                ICountable cStone = stone as ICountable;
                if (cStone.Number > 0) {
                    m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(stone));
                }
            }

            m_EquipBlock.SetActive(false);
            m_PropBlock.SetActive(true);
            if (m_PropWindowCtrl.ItemDataList.Count == 0) {
                m_BagEmptyLabel.text = m_BagEmptyNoSoulStoneText;
            }
        }
        break;
        case 4:{
            // Materials are gathered from all assets and limited to three data types with a
            // positive count, again unsorted.
            List<IGameProperty> otherProps = Player.Ins.Asset.GetAllObjects();
            foreach (IGameProperty prop in otherProps) {
                if (prop.DataType.Equals(QsType.PromoteCer)
                    || prop.DataType.Equals(QsType.EquipExpBook)
                    || prop.DataType.Equals(QsType.WipeOutCard)) {
                    ICountable cProp = prop as ICountable;
                    if (cProp.Number > 0) {
                        m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(prop));
                    }
                }
            }
            m_EquipBlock.SetActive(false);
            m_PropBlock.SetActive(true);
            if (m_PropWindowCtrl.ItemDataList.Count == 0) {
                m_BagEmptyLabel.text = m_BagEmptyNoMaterialText;
            }
        }
        break;
        default:
            break;
        }

        // Setting the dirty flag makes the window redraw from the new list.
        this.m_PropWindowCtrl.Dirty = true;
        // Only tab 0 shows the equip block. Every other index, including ones the switch does not
        // handle, shows the prop block.
        if (tabIndex == 0) {
            m_EquipBlock.SetActive(true);
            m_PropBlock.SetActive(false);
        } else {
            m_EquipBlock.SetActive(false);
            m_PropBlock.SetActive(true);
        }

        // The list holds new wrapper objects, so the old selection is matched by its Prop
        // reference and swapped for the new wrapper. The loop does not stop at the first hit, so
        // the last match is kept.
        bool foundInSorted = false;
        if (null != this.SelectedPropData) {
            foreach (PropItemCtrlData itemData in m_PropWindowCtrl.ItemDataList) {
                if (itemData.Prop == this.SelectedPropData.Prop) {
                    foundInSorted = true;
                    this.SelectedPropData = itemData;
                }
            }
        }
        // If the selected item is no longer in this tab, selection falls back to the first entry,
        // or to null when the list is empty.
        if (!foundInSorted) {
            this.SelectedPropData = null;
            if (m_PropWindowCtrl.ItemDataList.Count != 0) {
                this.SelectedPropData = m_PropWindowCtrl.ItemDataList[0];
            }
        }
        m_PropWindowCtrl.m_DefaultSelectionItem = this.SelectedPropData;
    }

    protected override void OnTabSwitched(int fromIdx, int toIdx)
    {
        // Rebuild Window items
        RebuildWindowItems(toIdx);
        // Refresh is called right away so the preview follows the selection chosen during the
        // rebuild.
        Refresh(null);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_Dirty) {
            Refresh(null);
            m_Dirty = false;
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        Refresh(null);
    }

    protected override void OnExitEnd()
    {
        base.OnExitEnd();
    }

    public override void Refresh(BasePage.PageEvent p)
    {
        base.Refresh(p);

        int curEquipCount = Player.Ins.Asset.GetBagItemCount();
        // Below 300 the label reads plainly, for example 120/300. At 312 the count is wrapped in
        // red colour markup, and supportEncoding is switched on so NGUI renders that markup.
        if (curEquipCount < 300)
        {
            m_EquipCountLabel.text = curEquipCount.ToString() + "/" + 300.ToString();
        }
        else
        {
            m_EquipCountLabel.supportEncoding = true;
            m_EquipCountLabel.text = UIUtilities.ColorNumeric(curEquipCount.ToString(), UIUtilities.UIFontColor.Red) + "/" + 300.ToString();
        }

        if (null != this.SelectedPropData) {
            // For an equip, the sell and upgrade buttons are shown and the preview and sell price
            // are filled.
            if (SelectedPropData.Prop.DataType == QsType.Equip) {
                m_EquipSellGo.SetActive(true);
                m_EquipUpgradeGo.SetActive(true);
                EquipData equip = SelectedPropData.Prop as EquipData;
                m_EquipPreview.EquipAttached = equip;
                m_EquipSellPrice.text = equip.SellPrice.ToString();
            } else {
                m_PropPreviewCtrl.GameProp = SelectedPropData.Prop;
                // All three gem-related blocks are hidden first, then at most one is turned back
                // on.
                m_CombineBlockGo.SetActive(false);
                m_GemEquipedGo.SetActive(false);
                m_GemUnCombinableGo.SetActive(false);
                // Check if it is equiped by knight
                KnightData knightEquiped =
                    Player.Ins.Asset.GetObject<KnightData>(SelectedPropData.WearBy);
                if (null != knightEquiped) {
                    m_GemEquipedGo.SetActive(true);
                    UIDisplayData.Ins.SetLabelColor(
                        m_GemWearByLabel, knightEquiped.ColorGrade);
                    m_GemWearByLabel.text = knightEquiped.Name;
                } else {
                    // Check if it can be combinded
                    ICompSourceModel srcModel =
                        ModelHub.Ins.GetModel<ICompSourceModel>(
                            SelectedPropData.Prop.ProtoID);
                    // An item with no composition source model shows no combine block. A gem whose
                    // source model has no resolvable target shows the uncombinable block instead.
                    if (null != srcModel) {
                        ICompTargetModel targetModel =
                            ModelHub.Ins.GetModel<ICompTargetModel>(
                                srcModel.CompTargetId);
                        if (null != targetModel)
                        {
                            m_CombineBlockGo.SetActive(true);
                            foreach (CompSource source in targetModel.CompSources)
                            {
                                // A currency source sets the cost label, shown in red when the
                                // player lacks that amount. The source matching the selected item
                                // sets the have/need label; for example, having 2 when 3 are
                                // needed shows a red 2 followed by /3. Other sources are not
                                // displayed.
                                BaseModel srcRealModel = ModelHub.Ins.GetModel<BaseModel>(source.SrcProtoID);
                                if (srcRealModel.DataType == QsType.Currency)
                                {
                                    if (!Player.Ins.Asset.Exist(source.SrcProtoID, source.SrcCount))
                                    {
                                        m_CombineCostLabel.text = UIUtilities.ColorNumeric(source.SrcCount.ToString(), UIUtilities.UIFontColor.Red);
                                    }
                                    else
                                    {
                                        m_CombineCostLabel.text = source.SrcCount.ToString();
                                    }
                                }
                                else if (srcRealModel.ProtoID == SelectedPropData.Prop.ProtoID)
                                {
                                    int needNum = source.SrcCount;
                                    int haveNum = (SelectedPropData.Prop as ICountable).Number;
                                    if (haveNum < needNum)
                                    {
                                        m_CombineNumberLabel.supportEncoding = true;
                                        m_CombineNumberLabel.text = UIUtilities.ColorNumeric(haveNum.ToString(), UIUtilities.UIFontColor.Red) + "/" + needNum.ToString();
                                    }
                                    else
                                    {
                                        m_CombineNumberLabel.text = haveNum.ToString() + "/" + needNum.ToString();
                                    }
                                }
                            }
                        } else if (SelectedPropData.Prop.DataType == QsType.Gem) {
                            m_GemUnCombinableGo.SetActive(true);
                        }
                    }
                }
            }
        }
        else
        {
            // With nothing selected, every preview, price and action block is cleared.
            m_EquipPreview.EquipAttached = null;
            m_EquipSellPrice.text = string.Empty;
            m_PropPreviewCtrl.GameProp = null;
            m_CombineBlockGo.SetActive(false);
            m_GemEquipedGo.SetActive(false);
            m_GemUnCombinableGo.SetActive(false);
            m_EquipSellGo.SetActive(false);
            m_EquipUpgradeGo.SetActive(false);
        }

        List<IGameProperty> fragments = Player.Ins.Asset.GetObjects(QsType.Fragment);
        m_FragmentEvent.enabled = HasCombinableElement(fragments);

        List<IGameProperty> gems = Player.Ins.Asset.GetObjects(QsType.Gem);
        m_GemEvent.enabled = HasCombinableElement(gems);
    }

    /// <summary>
    /// Returns true at the first item whose composition target has every source satisfied according
    /// to Exist. Items without a source or target model are skipped, and an empty list returns
    /// false.
    /// </summary>
    private bool HasCombinableElement(List<IGameProperty> list)
    {
        foreach (IGameProperty prop in list)
        {
            ICompSourceModel srcModel = ModelHub.Ins.GetModel<ICompSourceModel>(prop.ProtoID);
            if (srcModel != null)
            {
                ICompTargetModel targetModel = ModelHub.Ins.GetModel<ICompTargetModel>(srcModel.CompTargetId);
                if (targetModel != null)
                {
                    bool enough = true;
                    foreach (CompSource source in targetModel.CompSources)
                    {
                        if (!Player.Ins.Asset.Exist(source.SrcProtoID, source.SrcCount))
                        {
                            enough = false;
                        }
                    }
                    if (enough)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void OnClickCombine()
    {
        //The gem equipped by knight cann't be combined
        if (null != this.SelectedPropData && (SelectedPropData as PropItemCtrlData).IsWore())
        {
            // Worn entries are refused before any model lookup.
            this.ShowTips(m_WearGemCouldNotBeCombined, false);
            return;
        }
        if (null != this.SelectedPropData) {
            ICompSourceModel srcModel =
                ModelHub.Ins.GetModel<ICompSourceModel>(
                        SelectedPropData.Prop.ProtoID);
            if (null == srcModel) {
                Debuger.LogError("Combine button should not display");
                return;
            }

            // Prediction runs before any dialog opens. Error code 10001 opens the lack box with
            // the coin type and hands it this page's manager; any other error shows its
            // description.
            QsError err = Player.Ins.Asset.PredictCombinationRes(srcModel.CompTargetId);
            if (err.HasError) {
                if (err.iCode == 10001) {
                    LackTipBox.Ins.Show(LackTipBox.LackType.LACK_OF_COIN);
                    LackTipBox.Ins.m_PageManager = m_PageManager;
                } else {
                    this.ShowTips(err.Description, false);
                }
                return;
            }

            // The dialog reads the source id from this static field, so it must be set before
            // PopUp.
            CombineDialog.s_SourceId = this.SelectedPropData.Prop.ProtoID;
            m_PageManager.PopUp(m_GemCombineDialog, new BasePage.PageEvent());
        }
    }

    public void OnClickSell()
    {
        if (null == this.SelectedPropData) {
            return;
        }

        // A selection that is not an equip makes the button do nothing.
        EquipData equip = this.SelectedPropData.Prop as EquipData;
        if (null != equip) {
            if (equip.IsWore) {
                this.ShowTips(m_WearEquipCouldNotBeSold, false);
                return;
            }
            // Items with ColorGrade 3 or higher go to the separate sell page instead of being sold
            // directly. Lower grades are sold at once, using both ProtoID and InsID.
            if (equip.ColorGrade >= 3) {
                EquipSellPage.Ins.PropAttached = SelectedPropData.Prop;
                this.PageManager.PopUp(EquipSellPage.Ins, null);
                return;
            }
            QsNetOperation op = new OpPropSell(
                    this.SelectedPropData.Prop.ProtoID, 
                    this.SelectedPropData.Prop.InsID);
            op.Execute();
            m_PageManager.WaitOperation(op, OnSellDone, true);
        }
    }

    private void OnSellDone(IOperation op)
    {
        if (op.Result.IsAllRight) {
            SoundManager.PlayOnce(m_SellSound);
            // The tip reads the name before the rebuild, because the rebuild may replace
            // SelectedPropData.
            this.ShowTips(string.Format(m_TipsText, this.SelectedPropData.Prop.Name), false);
            // The current tab is rebuilt, so if the sold item has left the assets, the selection
            // falls back to the first entry.
            RebuildWindowItems(m_ActiveTabIndex);
            Dirty = true;
        } else {
            HandleCommonException(op, OnSellDone);
            return;
        }
    }

    public void OnClickEquipUpgrade()
    {
        if (null == this.SelectedPropData) {
            return;
        }

        EquipData equip = this.SelectedPropData.Prop as EquipData;
        if (null == equip) {
            Debuger.LogError("The Equip could not be found in the bag");
            return;
        }
        // A max-level equip shows an EXCEED_LIMIT error built from its ProtoID instead of opening
        // the upgrade page.
        if (equip.IsMaxLevel) {
            QsError err = new QsError(ECode.EXCEED_LIMIT, equip.ProtoID, 3);
            this.ShowTips(err.Description, false);
            return;
        }

        // The target equip is handed over before PushTo, so the upgrade page has it when it opens.
        EquipUpgradePage.Ins.EquipToUpgrade = equip;
        this.PageManager.PushTo(EquipUpgradePage.Ins, null);
    }
}
