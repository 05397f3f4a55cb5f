/*
 * Lets the player choose an equipment piece or gem for one slot and put it on the knight being
 * viewed. OnEnterBegin fills the list window from the player's assets, filtered by the static
 * s_EquipType and s_SlotId and then sorted, and selects the first entry. Later picks in the window
 * come back through OnSelectionChange, and Refresh shows the chosen item's preview and button
 * text. OnEquipButtonClick first takes the item off any other knight wearing it and syncs that
 * knight. PutOnEquip or PutOnGem then equips it on the current knight and syncs again, and
 * OnKnightSyncCallback plays the sound and goes back on success.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;

public class EquipPutOnPage : BasePage
{
    /// <summary>
    /// 表示已经选择的选项GO父节点。
    /// </summary>
    public GameObject m_SelectedGo;

    /// <summary>
    /// 装备情况下的区域
    /// </summary>
    public GameObject m_EquipBlockGo;
    /// <summary>
    /// Preview in the equipment block. Refresh sets its EquipAttached to the selected equipment, or
    /// to null when nothing is selected.
    /// </summary>
    public EquipPreviewCtrl m_EquipPreviewCtrl;

    /// <summary>
    /// 符文情况下的区域
    /// </summary>
    public GameObject m_GemBlockGo;
    /// <summary>
    /// Preview in the gem block. Refresh fills it with the selected GemData, or null when nothing
    /// is selected.
    /// </summary>
    public PropPreviewCtrl m_PropPreviewCtrl;

    /// <summary>
    /// 按钮显示文本。
    /// </summary>
    public UILabel m_ButtonLabel;

    /// <summary>
    /// 装备按钮文本。
    /// </summary>
    public string m_ButtonPutonText;

    /// <summary>
    /// 替换装备按钮文本。
    /// </summary>
    public string m_ButtonSubstutionText;

    /// <summary>
    /// 装备提示文本。
    /// </summary>
    public string m_EquipAlreadyEquipedText;

    /// <summary>
    /// 符文提示文本。
    /// </summary>
    public string m_GemAlreadyEquipedText;

    /// <summary>
    /// 表示还没选中选项的GO父节点。
    /// </summary>
    public GameObject m_UnSelectedGo;

    /// <summary>
    /// List window whose ItemDataList this page rebuilds on every entry. Its selection changes come
    /// back through OnSelectionChange.
    /// </summary>
    public PropWindowCtrl m_PropWindowCtrl;

    public AudioClip m_EquipSound;

    /// <summary>
    /// Kind of item the page lists, read on entry and in Refresh. Only Equip and Gem fill the list,
    /// so it must be set before the page is entered.
    /// </summary>
    public static QsType s_EquipType;
    /// <summary>
    /// Slot index used to filter items on entry. For gems it also indexes each knight's
    /// GemSlotLocal.
    /// </summary>
    public static int s_SlotId;

    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static EquipPutOnPage Ins;

    /// <summary>
    /// Entry whose preview and button are shown. It stays null while the list is empty, and then
    /// the equip button does nothing.
    /// </summary>
    private PropItemCtrlData SelectedItem = null;

    public EquipPutOnPage()
    {
    }

    public override void Awake()
    {
        base.Awake();
        Ins = this;
        // Subscribing here routes every pick in the window to OnSelectionChange. Both dirty flags
        // are raised so the page and the list are redrawn on the first update.
        m_PropWindowCtrl.m_SelectionChangeHandler += OnSelectionChange;
        Dirty = true;
        m_PropWindowCtrl.Dirty = true;
    }

    /// <summary>
    /// Stores the pick and raises Dirty so that the next OnUpdate calls Refresh.
    /// </summary>
    private void OnSelectionChange(PropItemCtrlData data)
    {
        SelectedItem = data;
        Dirty = true;
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        // Clearing the selection and the list first keeps items from an earlier visit, or from
        // another slot, out of the new list.
        SelectedItem = null;
        m_PropWindowCtrl.ItemDataList.Clear();
        if (s_EquipType == QsType.Equip)
        {
            List<IGameProperty> equipList = Player.Ins.Asset.GetObjects(QsType.Equip);
            foreach (IGameProperty equip in equipList)
            {
                EquipData equipData = equip as EquipData;
                // Only equipment whose EquipSlotId matches s_SlotId is listed, whether it is worn
                // or not.
                if (equipData.EquipSlotId.Equals(s_SlotId))
                {
                    m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(equip));
                }
            }
            // Sorts ascending by WearBy, then higher Quality first, then higher Level first.
            // List.Sort is not stable, so ties have no set order. For two items with equal WearBy
            // and Quality 3 and 2, the Quality 3 item comes first because the comparison is
            // negated.
            m_PropWindowCtrl.ItemDataList.Sort((t0, t1) =>
                {
                    EquipData t0_p = t0.Prop as EquipData;
                    EquipData t1_p = t1.Prop as EquipData;
                    if (t0.WearBy != t1.WearBy)
                    {
                        return t0.WearBy.CompareTo(t1.WearBy);
                    }
                    else if (t0_p.Quality != t1_p.Quality)
                    {
                        return -t0_p.Quality.CompareTo(t1_p.Quality);
                    }
                    else if (t0_p.Level != t1_p.Level)
                    {
                        return -t0_p.Level.CompareTo(t1_p.Level);
                    }
                    else
                    {
                        return 0;
                    }
                });
        }
        else if (s_EquipType == QsType.Gem)
        {
            List<IGameProperty> gemList = Player.Ins.Asset.GetObjects(QsType.Gem);
            foreach (IGameProperty gem in gemList)
            {
                GemData gemData = gem as GemData;
                // Only gems in stock for this slot (Number above zero) are added here. Worn gems
                // are added below.
                if (gemData.GemSlotId.Equals(s_SlotId) && gemData.Number > 0)
                {
                    m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(gem));
                }
            }
            // Orders gems by Level, highest first. For example, Levels 1, 4 and 2 end up as 4, 2,
            // 1.
            m_PropWindowCtrl.ItemDataList.Sort((t0, t1) =>
            {
                GemData t0_p = t0.Prop as GemData;
                GemData t1_p = t1.Prop as GemData;
                if (t0_p.Level != t1_p.Level)
                {
                    return -t0_p.Level.CompareTo(t1_p.Level);
                }
                else
                {
                    return 0;
                }
            });

            // Gems already set in this slot on some knight are appended after the sort, in Knights
            // order, so they come last. Each of these entries carries the knight's ProtoID, which
            // OnEquipButtonClick reads back as the wearer.
            foreach (KnightData knight in Player.Ins.Asset.Knights)
            {
                // A slot holding SlotEmptyId is skipped. So is a stored id that does not resolve
                // to a GemData.
                if (knight.GemSlotLocal[s_SlotId] != knight.SlotEmptyId)
                {
                    GemData gemData = Player.Ins.Asset.GetObject<GemData>(knight.GemSlotLocal[s_SlotId]);
                    if (gemData != null)
                    {
                        m_PropWindowCtrl.ItemDataList.Add(new PropItemCtrlData(gemData, knight.ProtoID, -1));
                    }
                }
            }

        }
        // The first entry becomes both the page's selection and the window's default selection.
        // With an empty list, SelectedItem stays null and Refresh shows the unselected state.
        if (m_PropWindowCtrl.ItemDataList.Count > 0)
        {
            SelectedItem = m_PropWindowCtrl.ItemDataList[0];
            m_PropWindowCtrl.m_DefaultSelectionItem = SelectedItem;
        }
        m_PropWindowCtrl.Dirty = true;
        Refresh(null);
    }

    /// <summary>
    /// Shows either the selected state, with the equipment or gem block chosen by s_EquipType, or
    /// the unselected state with both previews cleared.
    /// </summary>
    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);
        if (SelectedItem != null)
        {
            m_SelectedGo.SetActive(true);
            m_UnSelectedGo.SetActive(false);
            // Any type other than Equip falls into the gem branch, which casts the selection to
            // GemData.
            if (s_EquipType == QsType.Equip)
            {
                m_EquipBlockGo.SetActive(true);
                m_GemBlockGo.SetActive(false);
                m_EquipPreviewCtrl.EquipAttached = SelectedItem.Prop as EquipData;
            }
            else
            {
                m_EquipBlockGo.SetActive(false);
                m_GemBlockGo.SetActive(true);
                m_PropPreviewCtrl.GameProp = SelectedItem.Prop as GemData;
            }
            // An entry that reports itself worn gets the substitution text. Every other entry gets
            // the put-on text.
            if (SelectedItem.IsWore())
            {
                m_ButtonLabel.text = m_ButtonSubstutionText;
            }
            else
            {
                m_ButtonLabel.text = m_ButtonPutonText;
            }
        }
        else
        {
            m_PropPreviewCtrl.GameProp = null;
            m_EquipPreviewCtrl.EquipAttached = null;
            m_SelectedGo.SetActive(false);
            m_UnSelectedGo.SetActive(true);
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The flag batches redraw requests: several in one frame lead to a single Refresh.
        // Clearing it after the call lets it be raised again.
        if (m_Dirty)
        {
            Refresh(null);
            m_Dirty = false;
        }
    }

    /// <summary>
    /// Works on the knight at UIActorCtrl.Ins.ViewIndex. It does nothing when no item is selected,
    /// and it stops with a tip when that knight already wears the item.
    /// </summary>
    public void OnEquipButtonClick()
    {
        KnightData curKnight = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        if (SelectedItem != null)
        {
            if (SelectedItem.Prop.DataType == QsType.Equip)
            {
                EquipData selectedEquip = SelectedItem.Prop as EquipData;
                KnightData wearBy = Player.Ins.Asset.GetObject<KnightData>(selectedEquip.WearBy);
                if (wearBy != null)
                {
                    if (wearBy == curKnight)
                    {
                        ShowTips(m_EquipAlreadyEquipedText, false);
                        return;
                    }
                    else
                    {
                        // The item is removed from its other wearer and that knight is synced.
                        // PutOnEquip runs only after the sync and receives it, so it can handle a
                        // sync error. A failed take-off only shows its description; the sync still
                        // goes ahead.
                        QsError qe = wearBy.TakeOffEquip(selectedEquip.EquipSlotId);
                        if (!qe.IsAllRight)
                        {
                            ShowTips(qe.Description, false);
                        }

                        KnightData.SyncEquipOp syncOp = new KnightData.SyncEquipOp(wearBy);
                        syncOp.Execute();
                        m_PageManager.WaitOperation(syncOp, PutOnEquip, true);
                    }
                }
                else
                {
                    // A null operation tells PutOnEquip that no take-off came before it, so it
                    // skips the error check.
                    PutOnEquip(null);
                }
            }
            else if (SelectedItem.Prop.DataType == QsType.Gem)
            {
                // For gems the wearer is read from the list entry, which for worn gems holds the
                // knight ProtoID given in OnEnterBegin.
                KnightData wearBy = Player.Ins.Asset.GetObject<KnightData>(SelectedItem.WearBy);
                GemData gem = SelectedItem.Prop as GemData;
                if (wearBy != null)
                {
                    if (wearBy == curKnight)
                    {
                        ShowTips(m_GemAlreadyEquipedText, false);
                        return;
                    }
                    else
                    {
                        // Same order as for equipment: take the gem off the other knight, sync
                        // that knight, then call PutOnGem once the sync ends.
                        QsError qe = wearBy.TakeOffGem(gem.GemSlotId);
                        if (!qe.IsAllRight)
                        {
                            ShowTips(qe.Description, false);
                        }

                        KnightData.SyncGemOp syncOp = new KnightData.SyncGemOp(wearBy);
                        syncOp.Execute();
                        m_PageManager.WaitOperation(syncOp, PutOnGem, true);
                    }
                }
                else
                {
                    PutOnGem(null);
                }
            }

        }
    }

    /// <summary>
    /// Second step of equipping, reached directly or after the previous wearer's sync. If that sync
    /// failed, it passes itself to HandleCommonException as the callback and marks the page and
    /// list dirty.
    /// </summary>
    private void PutOnEquip(IOperation lastOp)
    {
        if (lastOp != null && lastOp.Result.HasError == true)
        {
            HandleCommonException(lastOp, PutOnEquip);
            this.Dirty = true;
            this.m_PropWindowCtrl.Dirty = true;
            return;
        }

        // The knight is taken from the view index as it stands when this step runs, which can be
        // after a sync.
        KnightData curKnight = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        EquipData equipData = SelectedItem.Prop as EquipData;
        // Equips locally by slot, prototype id and instance id. An error is only shown; the sync
        // still follows.
        QsError qErr = curKnight.PutOnEquip(equipData.EquipSlotId, equipData.ProtoID, equipData.InsID);
        if (!qErr.IsAllRight)
        {
            ShowTips(qErr.Description, false);
        }

        KnightData.SyncEquipOp syncOp = new KnightData.SyncEquipOp(curKnight);
        syncOp.Execute();
        // OnKnightSyncCallback receives the sync result.
        m_PageManager.WaitOperation(syncOp, OnKnightSyncCallback, true);

        // The first-equip event is logged once; setDone on the key keeps later equips from logging
        // it again.
        if (FirstLogData.Ins.isNeverDone("KeyFirstPutOnEquip"))
        {
            FirstEventNodeLogger.Ins.DoLog("FirstPutOnEquip");
            FirstLogData.Ins.setDone("KeyFirstPutOnEquip");
        }
    }

    /// <summary>
    /// Gem counterpart of PutOnEquip, with the same error and retry handling.
    /// </summary>
    private void PutOnGem(IOperation lastOp)
    {
        if (lastOp != null && lastOp.Result.HasError == true)
        {
            HandleCommonException(lastOp, PutOnGem);
            this.Dirty = true;
            this.m_PropWindowCtrl.Dirty = true;
            return;
        }

        KnightData curKnight = Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        GemData gemData = SelectedItem.Prop as GemData;
        // A gem is put on by slot and prototype id only, with no instance id.
        QsError qErr = curKnight.PutOnGem(gemData.GemSlotId, gemData.ProtoID);
        if (!qErr.IsAllRight)
        {
            ShowTips(qErr.Description, false);
        }

        KnightData.SyncGemOp syncOp = new KnightData.SyncGemOp(curKnight);
        syncOp.Execute();
        m_PageManager.WaitOperation(syncOp, OnKnightSyncCallback, true);
    }

    /// <summary>
    /// Final callback for both equipment and gem syncs. On failure, HandleCommonException is given
    /// this method as its callback.
    /// </summary>
    public void OnKnightSyncCallback(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            // Both flags are raised before leaving, so the page and list are redrawn when they are
            // shown again.
            this.Dirty = true;
            this.m_PropWindowCtrl.Dirty = true;
            NGUITools.PlaySound(m_EquipSound, 1.0f, 1.0f);
            //Return to equip list as to the 'unstrenghten' issue.
            m_PageManager.GoBack(new PageEvent(-1));
        }
        else
        {
            HandleCommonException(op, OnKnightSyncCallback);
            return;
        }
    }

}
