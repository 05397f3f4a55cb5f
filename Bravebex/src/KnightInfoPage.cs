/*
 * Shows one knight, chosen by UIActorCtrl.Ins.ViewIndex, across three tabs: details with level and
 * star upgrade costs, equipment slots and gem slots. Refresh reads the knight and redraws the
 * header, the pending-operation badges and only the active tab; it runs on entry, after slot
 * clicks, and from OnUpdate whenever the page is marked dirty. Button handlers either execute an
 * IxvaZo operation and set Dirty in its callback, or store the selection in static fields of
 * another page before pushing it. PageSave and PageLoad persist the viewed knight and the selected
 * equip slot.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using System;

public class KnightInfoPage : TabbedPage
{
    /// <summary>
    /// Static handle assigned in Awake; holds the most recently awakened instance.
    /// </summary>
    public static KnightInfoPage Ins;

    #region references
    // ---------------------------------------
    // Reference Interface
    public UILabel m_LevelLabel;
    public UILabel m_NameLabel;
    public UILabel m_AbilityLabel;
    public GameObject[] m_StarsBright;
    public GameObject[] m_StarsDark;
    public UISprite m_LevelEvent;
    public UISprite m_EquipEvent;
    public UISprite m_GemEvent;

    public UILabel m_SoulStoneCount;
    public UISprite m_SoulStoneSprite;
    public UISlider m_SoulStoneSlider;
    public FuncButton m_StarLevelUp;

    public UILabel m_DamageLabel;
    public UILabel m_HealthLabel;
    public UILabel m_ScoreGainLabel;
    public UILabel m_CriAtkProbLabel;
    public UILabel m_CriAtkDamLabel;
    public GameObject m_NextDamageGo;
    public GameObject m_NextHealthGo;
    public GameObject m_NextScoreGainGo;
    public UILabel m_NextDamageLabel;
    public UILabel m_NextHealthLabel;
    public UILabel m_NextScoreGainLabel;
    public UISprite[] m_SkillSprites;
    public UILabel m_LevelUpCostLabel;
    public UISprite m_LevelUpCostSprite;
    public FuncButton m_NormalLevelUp;

    public GameObject m_CharFullLevel;
    public GameObject m_CharNotFullLevel;

    public GameObject m_LevelUpSpecialCostBg;
    public GameObject m_LevelUpSpecialCostPick;

    public string m_LevelFormat = "Lv{0}/{1}";
    public string m_TalentFormat = "{0}";
    public string m_MaxStarLevelFormat;
    public string m_AbilityFormat;
    public string m_MaxLevelTip;

    public EquipItemCtrl[] m_EquipItemCtrls;
    public GameObject m_EquipPreviewOn;
    public EquipPreviewCtrl m_EquipPreviewCtrl;
    public GameObject m_EquipPreviewOff;
    public string m_EquipMaxLevelTip;

    public GemItemCtrl[] m_GemItemCtrls;
    public GameObject m_GemPreviewOn;
    public UILabel m_GemNameLabel;
    public UISprite m_GemPreviewSprite;
    public UISprite m_GemPreviewBolder;
    public UILabel m_GemLevelLabel;
    public UILabel[] m_GemEffectNames;
    public UILabel[] m_GemEffectValues;
    public GameObject m_GemPreviewOff;
    public string m_GemEquipLevelNotEnough = "Star Level not enough";

    public string m_NoEquipToPutOnTip;
    public string m_NoGemToPutOnTip;

    public Effects m_Effects;
    #endregion

    #region states
    // ---------------------------------------
    // Presenting States
    int GemSelectIndex = -1;
    /// <summary>
    /// Selected equip slot, used directly as an index into EquipSlotLocal and m_EquipItemCtrls by
    /// Refresh and the equip handlers, so it must stay within those arrays. PageSave stores it.
    /// </summary>
    int EquipSelectIndex;

    /// <summary>
    /// Ability seen at the last dirty update; -1 means none yet, which suppresses the flash on the
    /// first update.
    /// </summary>
    int lastAbility = -1;
    /// <summary>
    /// Unscaled time of the last ability flash, used to allow at most one flash every 3 seconds.
    /// </summary>
    float lastAbilityEffectPlayTime = -1f;
    #endregion

    // ---------------------------------------
    // Unity Interface

    #region page interface
    public override string PageSave()
    {
        // Appends to the base string the viewed knight index and the selected equip slot, each
        // followed by a comma; PageLoad reads them back in this order.
        string str = base.PageSave();
        str += UIActorCtrl.Ins.ViewIndex.ToString();
        str += ",";
        str += EquipSelectIndex.ToString();
        str += ",";
        return str;
    }

    public override int PageLoad(string str, int start = 0)
    {
        start = base.PageLoad(str, start);

        // Parses the two comma-terminated fields after the base data; for example a remainder
        // "2,1," sets ViewIndex 2 and EquipSelectIndex 1, and the return value points just past
        // the second comma for any later reader. A missing comma makes Substring throw.
        int comma = str.IndexOf(',', start);
        UIActorCtrl.Ins.ViewIndex = int.Parse(str.Substring(start, comma - start));
        start = comma + 1;
        comma = str.IndexOf(',', start);
        EquipSelectIndex = int.Parse(str.Substring(start, comma - start));

        return comma + 1;
    }

    public override void Awake()
    {
        base.Awake();

        Ins = this;
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);

        // The knight is looked up from ViewIndex on every call, so changing the viewed knight only
        // needs a refresh.
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];

        // top section
        UIDisplayData.Ins.SetLabelColor(m_LevelLabel, activeKnight.ColorGrade);
        UIDisplayData.Ins.SetLabelColor(m_NameLabel, activeKnight.ColorGrade);
        m_LevelLabel.text = string.Format(m_LevelFormat, activeKnight.LevelNumber, activeKnight.NumLevelMax);
        m_NameLabel.text = activeKnight.Name;
        m_AbilityLabel.text = string.Format(m_AbilityFormat, ((int)activeKnight.EquipedAbility).ToString());
        // The first StarLevelNumber stars are bright and the rest dark; with 5 stars and
        // StarLevelNumber 3, indices 0 to 2 are bright. m_StarsDark is indexed alongside, so it
        // must be at least as long as m_StarsBright.
        for (int i = 0; i < m_StarsBright.Length; i++)
        {
            if (i < activeKnight.StarLevelNumber)
            {
                m_StarsBright[i].SetActive(true);
                m_StarsDark[i].SetActive(false);
            }
            else
            {
                m_StarsBright[i].SetActive(false);
                m_StarsDark[i].SetActive(true);
            }
        }

        // middle section
        int result = activeKnight.GetPendingOpMask();
        // Each badge tests a bit group of the pending-operation mask: 6 covers bits 1 and 2, 248
        // bits 3 to 7 and 3840 bits 8 to 11.
        m_LevelEvent.enabled = (result & 6) != 0;
        m_EquipEvent.enabled = (result & 248) != 0;
        m_GemEvent.enabled = (result & 3840) != 0;

        // bottom section
        if (m_ActiveTabIndex == 0)
        {
            // details tab

            IxvaZo.ICountable soulStone = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.ICountable>(activeKnight.SoulStoneId);
            // At max star level the counter shows the fixed format text and a full slider;
            // otherwise it shows held/needed with the slider capped at 1, so 30 of 50 gives 0.6
            // and 80 of 50 gives 1 while the text still reads 80/50.
            if (activeKnight.IsMaxStarLevel)
            {
                m_SoulStoneCount.text = m_MaxStarLevelFormat;
                m_SoulStoneSlider.value = 1;
            }
            else
            {
                m_SoulStoneCount.text = soulStone.Number + "/" + activeKnight.StarUpCostCnt;
                m_SoulStoneSlider.value = Mathf.Min(1, ((float)soulStone.Number) / (float)activeKnight.StarUpCostCnt);
            }

            m_DamageLabel.text = ((int)activeKnight.EquipedDamage).ToString();
            m_HealthLabel.text = ((int)activeKnight.EquipedHealth).ToString();
            m_ScoreGainLabel.text = UIUtilities.ValueToString(activeKnight.EquipedScoreGain, UIUtilities.NumericFormat.Percent);
            m_CriAtkDamLabel.text = UIUtilities.ValueToString(activeKnight.EquipedCriAtk.DamGain, UIUtilities.NumericFormat.Percent);
            m_CriAtkProbLabel.text = UIUtilities.ValueToString(activeKnight.EquipedCriAtk.ProbGain, UIUtilities.NumericFormat.Percent);
            if (activeKnight.IsMaxLevel)
            {
                m_NextDamageGo.SetActive(false);
                m_NextHealthGo.SetActive(false);
                m_NextScoreGainGo.SetActive(false);
            }
            else
            {
                m_NextDamageGo.SetActive(true);
                m_NextHealthGo.SetActive(true);
                m_NextScoreGainGo.SetActive(true);
                // Level is raised by one so the Equiped getters yield next-level values, then
                // lowered again; the decrement must follow, or the knight keeps the extra level.
                activeKnight.Level++;
                m_NextDamageLabel.text = ((int)activeKnight.EquipedDamage).ToString();
                m_NextHealthLabel.text = ((int)activeKnight.EquipedHealth).ToString();
                m_NextScoreGainLabel.text = UIUtilities.ValueToString(activeKnight.EquipedScoreGain, UIUtilities.NumericFormat.Percent);
                activeKnight.Level--;
            }

            IxvaZo.MediumData levelUpCost = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.MediumData>(activeKnight.LevelUpCostId);
            if (!activeKnight.IsMaxLevel)
            {
                m_LevelUpCostSprite.spriteName = levelUpCost.UISpriteSmall;

                // The label turns red when the player lacks LevelUpCostCnt of the cost item and
                // yellow otherwise.
                if (!IxvaZo.Player.Ins.Asset.Exist(activeKnight.LevelUpCostId, activeKnight.LevelUpCostCnt))
                    m_LevelUpCostLabel.color = Color.red;
                else
                    m_LevelUpCostLabel.color = Color.yellow;

                // Non-currency costs show held/needed together with the pick background; currency
                // costs show only the amount needed.
                if (levelUpCost.DataType != QsType.Currency)
                {
                    m_LevelUpSpecialCostBg.SetActive(true);
                    m_LevelUpSpecialCostPick.SetActive(true);
                    m_LevelUpCostLabel.text = levelUpCost.Number + "/" + activeKnight.LevelUpCostCnt;
                }
                else
                {
                    m_LevelUpSpecialCostBg.SetActive(false);
                    m_LevelUpSpecialCostPick.SetActive(false);
                    m_LevelUpCostLabel.text = activeKnight.LevelUpCostCnt.ToString();
                }
            }
            else
            {
                m_LevelUpCostSprite.spriteName = string.Empty;
                m_LevelUpCostLabel.text = string.Empty;
            }

            m_CharFullLevel.SetActive(activeKnight.IsMaxLevel);
            m_CharNotFullLevel.SetActive(!activeKnight.IsMaxLevel);

            // The mask is read again for the two upgrade buttons: value 4 lights star-up and value
            // 2 lights normal level-up, the same two bits that drive m_LevelEvent.
            result = activeKnight.GetPendingOpMask();
            m_StarLevelUp.HasNewEvent = (result & 4) != 0;
            m_NormalLevelUp.HasNewEvent = (result & 2) != 0;
        }
        else if (m_ActiveTabIndex == 1)
        {
            // equipment tab
            for (int i = 0; i < m_EquipItemCtrls.Length; i++)
            {
                // A slot counts as empty when its ProtoId equals SlotEmptyId; each control gets
                // its proto and instance ids before its own Refresh.
                m_EquipItemCtrls[i].IsSelected = (EquipSelectIndex == i);
                m_EquipItemCtrls[i].ProtoId = activeKnight.EquipSlotLocal[i].ProtoId;
                m_EquipItemCtrls[i].InsId = activeKnight.EquipSlotLocal[i].InsId;
                m_EquipItemCtrls[i].EquipState = activeKnight.EquipSlotLocal[i].ProtoId == activeKnight.SlotEmptyId ? EquipItemCtrl.AttachState.eEmpty : EquipItemCtrl.AttachState.eAttached;
                m_EquipItemCtrls[i].Refresh();
            }

            // The preview looks up the selected slot's equip by proto and instance id; a null
            // result clears the preview's equip and shows the off panel.
            IxvaZo.EquipData equip = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.EquipData>(activeKnight.EquipSlotLocal[EquipSelectIndex].ProtoId, activeKnight.EquipSlotLocal[EquipSelectIndex].InsId);
            if (equip != null)
            {
                m_EquipPreviewOn.SetActive(true);
                m_EquipPreviewOff.SetActive(false);
                m_EquipPreviewCtrl.EquipAttached = equip;
            }
            else
            {
                m_EquipPreviewCtrl.EquipAttached = null;
                m_EquipPreviewOn.SetActive(false);
                m_EquipPreviewOff.SetActive(true);
            }
        }
        else
        {
            // gem tab

            if (GemSelectIndex != -1)
            {
                if (activeKnight.LevelNumber < activeKnight.GemSlotsReq[GemSelectIndex].LevelReq)
                {
                    if (activeKnight.LevelNumber >= activeKnight.GemSlotsReq[0].LevelReq)
                        GemSelectIndex = 0;
                    else
                        GemSelectIndex = -1;
                }
            }
            else
            {
                if (activeKnight.LevelNumber >= activeKnight.GemSlotsReq[0].LevelReq)
                    GemSelectIndex = 0;
            }

            for (int i = 0; i < m_GemItemCtrls.Length; i++)
            {
                m_GemItemCtrls[i].IsSelected = (GemSelectIndex == i);
                // Gem slots hold only a proto id, unlike equip slots, which also carry an instance
                // id.
                m_GemItemCtrls[i].ProtoId = activeKnight.GemSlotLocal[i];
                m_GemItemCtrls[i].EquipState = activeKnight.GemSlotLocal[i] == activeKnight.SlotEmptyId ? GemItemCtrl.AttachState.eEmpty : GemItemCtrl.AttachState.eAttached;
                m_GemItemCtrls[i].Refresh();
            }

            if (GemSelectIndex != -1)
            {
                IxvaZo.GemData gem = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.GemData>(activeKnight.GemSlotLocal[GemSelectIndex]);
                if (gem != null)
                {
                    m_GemPreviewOn.SetActive(true);
                    m_GemPreviewOff.SetActive(false);
                    UIDisplayData.Ins.SetLabelColor(m_GemNameLabel, gem.ColorGrade);
                    m_GemNameLabel.text = gem.Name;
                    m_GemPreviewSprite.spriteName = gem.UISpriteName;
                    m_GemPreviewBolder.spriteName = gem.UIFrameName;
                    m_GemLevelLabel.text = gem.Level.ToString();
                    // Shows one name/value row per gem effect and hides the unused rows; effects
                    // beyond the number of labels are not shown.
                    for (int i = 0; i < m_GemEffectNames.Length; i++)
                    {
                        if (i < gem.GetEffectCnt())
                        {
                            m_GemEffectNames[i].enabled = true;
                            m_GemEffectValues[i].enabled = true;
                            m_GemEffectNames[i].text = gem.GetEffectName(i) + ":";
                            m_GemEffectValues[i].text = "+" + gem.GetEffectValue(i);
                        }
                        else
                        {
                            m_GemEffectNames[i].enabled = false;
                            m_GemEffectValues[i].enabled = false;
                        }
                    }
                }
                else
                {
                    m_GemPreviewOn.SetActive(false);
                    m_GemPreviewOff.SetActive(true);
                }
            }
            else
            {
                m_GemPreviewOn.SetActive(false);
                m_GemPreviewOff.SetActive(true);
            }
        }
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        Refresh(null);
    }

    protected override void OnUpdate()
    {
        // Work happens only after something set the dirty flag, so several Dirty sets before one
        // update lead to a single refresh.
        if (!m_Dirty) return;
        Refresh(null);

        // Ability is read from Asset.ActiveKnight, not from the viewed knight. The flash plays
        // only when it rose since the previous dirty update, a previous value exists and more than
        // 3 unscaled seconds have passed since the last flash; lastAbility is updated either way.
        int currentAbility = (int)IxvaZo.Player.Ins.Asset.ActiveKnight.FinalAbility;
        if (currentAbility > lastAbility && lastAbility != -1
            && (Time.unscaledTime - lastAbilityEffectPlayTime) > 3)
        {
            // The spawned flash takes the prefab's position and rotation as its local pose under
            // the anchor.
            GameObject go = PoolSpawner.Spawn(m_Effects.m_AbilityBarFlash.gameObject, m_Effects.m_AbilityBarAnchor.transform);
            go.transform.localPosition = m_Effects.m_AbilityBarFlash.transform.position;
            go.transform.localRotation = m_Effects.m_AbilityBarFlash.transform.rotation;
            lastAbilityEffectPlayTime = Time.unscaledTime;
        }
        lastAbility = currentAbility;

        m_Dirty = false;
    }
    #endregion

    // ---------------------------------------
    // Button Event Handlers

    #region event handlers
    /// <summary>
    /// Handler for the Level Up button.
    /// 
    /// The level will be advanced via logic.
    /// 
    /// The view will be refreshed:
    /// (1) on the callback of the logic, if successful.
    /// </summary>
    public void OnMormalLevelUp()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Builds a normal-level upgrade for the viewed knight, executes it and hands it to
        // WaitOperation; the view changes only in the callback.
        IxvaZo.KnightData.UpgradeOp op = new IxvaZo.KnightData.UpgradeOp(activeKnight,
                                                                         FendaTix.KnightLevelType.Normal);
        op.Execute();
        WaitOperation(op, OnNormalLevelUpDone, true);
    }

    void OnNormalLevelUpDone(IxvaZo.IOperation op)
    {
        // Success plays the level-up effect and sets Dirty so the next OnUpdate redraws; errors go
        // to HandleCommonException with this same callback; a result that is neither changes
        // nothing.
        if (op.Result.IsAllRight)
        {
            UIUtilities.SpawnUIEffect(m_Effects.m_KnightLevelUp);
            Dirty = true;
        }
        else if (op.Result.HasError)
        {
            HandleCommonException(op, OnNormalLevelUpDone);
            return;
        }
    }

    /// <summary>
    /// Handler for the Star Level Up button.
    /// 
    /// The level will be advanced via logic.
    /// 
    /// The view will be refreshed:
    /// (1) on the callback of the logic, if successful.
    /// </summary>
    public void OnStarLevelUp()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        IxvaZo.KnightData.UpgradeOp op = new IxvaZo.KnightData.UpgradeOp(activeKnight,
                                                                         FendaTix.KnightLevelType.Star);
        op.Execute();
        WaitOperation(op, OnStarLevelUpDone, true);
    }

    void OnStarLevelUpDone(IxvaZo.IOperation op)
    {
        // A successful star-up marks the page dirty and then pushes KnightStarUpPage with an empty
        // event.
        if (op.Result.IsAllRight)
        {
            Dirty = true;
            PageManager.PushTo(KnightStarUpPage.Ins, new BasePage.PageEvent());
        }
        else if (op.Result.HasError)
        {
            HandleCommonException(op, OnStarLevelUpDone);
            return;
        }
    }

    public void OnEquipClicked(QsUIParam uiParam)
    {
        // IntParam is the slot index from the clicked control; it is stored unchecked and used to
        // index slot arrays in the following Refresh.
        EquipSelectIndex = uiParam.IntParam;
        Refresh(null);
    }

    public void OnEquipPutOnClicked()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Only an empty slot opens the put-on flow; a filled slot does nothing here.
        if (activeKnight.EquipSlotLocal[EquipSelectIndex].ProtoId == activeKnight.SlotEmptyId)
        {
            // whether the bag contains equips to put on?
            int equipSlotId = m_EquipItemCtrls[EquipSelectIndex].m_SlotId;
            // Bag equips are matched by the control's m_SlotId, a slot id that is separate from
            // the EquipSelectIndex position.
            var queryQuery = from x in IxvaZo.Player.Ins.Asset.GetObjects<IxvaZo.EquipData>()
                             where x.EquipSlotId == equipSlotId
                             select x;

            if (queryQuery.FirstOrDefault() == null)
            {
                // tip for no equip to put on
                ShowTips(string.Format(m_NoEquipToPutOnTip), false);
            }
            else
            {
                // EquipPutOnPage reads its slot and item type from these static fields, so they
                // are set before the push.
                EquipPutOnPage.s_SlotId = equipSlotId;
                EquipPutOnPage.s_EquipType = QsType.Equip;
                PageManager.PushTo(EquipPutOnPage.Ins, null);
            }
        }
    }

    public void OnEquipTakeOffClicked()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        if (activeKnight.EquipSlotLocal[EquipSelectIndex].ProtoId != activeKnight.SlotEmptyId)
        {
            // Takes the equip off locally first and shows any error as a tip, then executes
            // SyncEquipOp whether or not the take-off succeeded and waits on it through the page
            // manager.
            IxvaZo.QsError error = activeKnight.TakeOffEquip(m_EquipItemCtrls[EquipSelectIndex].m_SlotId);
            if (!error.IsAllRight)
            {
                ShowTips(error.Description, false);
            }
            IxvaZo.KnightData.SyncEquipOp op = new IxvaZo.KnightData.SyncEquipOp(activeKnight);
            op.Execute();
            m_PageManager.WaitOperation(op, OnEquipTakeOffCallback, true);
        }
    }

    void OnEquipTakeOffCallback(IxvaZo.IOperation op)
    {
        // Every result that is not all right, not only HasError ones, goes to
        // HandleCommonException.
        if (op.Result.IsAllRight)
        {
            Dirty = true;
        }
        else
        {
            HandleCommonException(op, OnEquipTakeOffCallback);
            return;
        }
    }

    public void OnEquipUpgradeClicked()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        if (activeKnight.EquipSlotLocal[EquipSelectIndex].ProtoId != activeKnight.SlotEmptyId)
        {
            // A missing equip only logs an error; a maxed one shows m_EquipMaxLevelTip; otherwise
            // EquipUpgradePage is given the equip before it is pushed.
            IxvaZo.EquipData equip = IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.EquipData>(activeKnight.EquipSlotLocal[EquipSelectIndex].ProtoId, activeKnight.EquipSlotLocal[EquipSelectIndex].InsId);
            if (equip == null)
            {
                Debug.LogError("The Equip could not be found in the bag");
                return;
            }
            if (equip.IsMaxLevel)
            {
                ShowTips(m_EquipMaxLevelTip, false);
                return;
            }
            else
            {
                EquipUpgradePage.Ins.EquipToUpgrade = equip;
                PageManager.PushTo(EquipUpgradePage.Ins, null);
            }
        }
    }

    public void OnGemClicked(QsUIParam uiParam)
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Clicks on a slot the knight's level has not unlocked are ignored, and the selection
        // stays unchanged.
        if (activeKnight.LevelNumber < activeKnight.GemSlotsReq[uiParam.IntParam].LevelReq)
        {
            return;
        }
        GemSelectIndex = uiParam.IntParam;
        Refresh(null);
    }

    public void OnGemPutOnClicked()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Put-on needs a selected, unlocked, empty slot; a locked slot shows the level tip
        // instead.
        if (GemSelectIndex == -1)
        {
            return;
        }
        if (activeKnight.LevelNumber < activeKnight.GemSlotsReq[GemSelectIndex].LevelReq)
        {
            ShowTips(m_GemEquipLevelNotEnough, false);
            return;
        }
        if (activeKnight.GemSlotLocal[GemSelectIndex] == activeKnight.SlotEmptyId)
        {
            // whether the bag contains gems to put on?
            List<IxvaZo.IGameProperty> query = IxvaZo.Player.Ins.Asset.GetObjects(QsType.Gem);
            bool hasGem = false;
            foreach (IxvaZo.IGameProperty gemProp in query)
            {
                IxvaZo.GemData gem = gemProp as IxvaZo.GemData;
                if (gem.GemSlotId.Equals(m_GemItemCtrls[GemSelectIndex].m_SlotId) && gem.Number > 0)
                {
                    hasGem = true;
                    break;
                }
            }
            {
                // This check always runs as well: any knight, the viewed one included, whose
                // GemSlotLocal entry at this slot id is not empty also sets hasGem.
                foreach (IxvaZo.KnightData knight in IxvaZo.Player.Ins.Asset.Knights)
                {
                    if (knight.GemSlotLocal[m_GemItemCtrls[GemSelectIndex].m_SlotId] != knight.SlotEmptyId)
                    {
                        hasGem = true;
                        break;
                    }
                }
            }
            if (!hasGem)
            {
                // tip for no gem to put on
                ShowTips(m_NoGemToPutOnTip, false);
            }
            else
            {
                // Slot id and item type are passed through EquipPutOnPage's static fields, as for
                // equipment.
                EquipPutOnPage.s_SlotId = m_GemItemCtrls[GemSelectIndex].m_SlotId;
                EquipPutOnPage.s_EquipType = QsType.Gem;
                PageManager.PushTo(EquipPutOnPage.Ins, null);
            }
        }
    }

    public void OnGemTakeOffClicked()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        if (GemSelectIndex == -1)
        {
            return;
        }
        if (activeKnight.GemSlotLocal[GemSelectIndex] != activeKnight.SlotEmptyId)
        {
            // Works like equipment take-off: local TakeOffGem, a tip on error, then SyncGemOp is
            // executed and awaited either way.
            IxvaZo.QsError error = activeKnight.TakeOffGem(m_GemItemCtrls[GemSelectIndex].m_SlotId);
            if (!error.IsAllRight)
            {
                ShowTips(error.Description, false);
            }
            IxvaZo.KnightData.SyncGemOp op = new IxvaZo.KnightData.SyncGemOp(activeKnight);
            op.Execute();
            m_PageManager.WaitOperation(op, OnGemTakeOffCallback, true);
        }
    }


    void OnGemTakeOffCallback(IxvaZo.IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            Dirty = true;
        }
        else
        {
            HandleCommonException(op, OnGemTakeOffCallback);
            return;
        }
    }
    #endregion

    // ---------------------------------------
    // Auxiliary Functions

    #region material pick
    public void OnStarUpMaterialPick()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Opens PropPickPage for the star-up cost item only when its pickable model exists, lists
        // drop battles and the page instance exists; otherwise the click does nothing.
        FendaTix.IPickableModel m = FendaTix.ModelHub.Ins.GetModel<FendaTix.IPickableModel>(activeKnight.StarUpCostId);
        if (m != null)
        {
            if (m.DropBattleIds != null && m.DropBattleIds.Length > 0)
            {
                if (PropPickPage.Ins != null)
                {
                    PageManager.PopUp(PropPickPage.Ins, new BasePage.PageEvent(activeKnight.StarUpCostId));
                    return;
                }
            }
        }
    }

    public void OnLevelUpMaterialPick()
    {
        IxvaZo.KnightData activeKnight = IxvaZo.Player.Ins.Asset.Knights[UIActorCtrl.Ins.ViewIndex];
        // Same checks as OnStarUpMaterialPick, applied to the level-up cost item.
        FendaTix.IPickableModel m = FendaTix.ModelHub.Ins.GetModel<FendaTix.IPickableModel>(activeKnight.LevelUpCostId);
        if (m != null)
        {
            if (m.DropBattleIds != null && m.DropBattleIds.Length > 0)
            {
                if (PropPickPage.Ins != null)
                {
                    PageManager.PopUp(PropPickPage.Ins, new BasePage.PageEvent(activeKnight.LevelUpCostId));
                    return;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Serializable so the effect prefabs and anchor can be assigned as one group in the inspector;
    /// OnUpdate spawns m_AbilityBarFlash under m_AbilityBarAnchor, and OnNormalLevelUpDone spawns
    /// m_KnightLevelUp.
    /// </summary>
    [Serializable]
    public struct Effects
    {
        public Poolable m_KnightLevelUp;
        public Poolable m_AbilityBarFlash;
		public GameObject m_AbilityBarAnchor;
    }
}
