/*
 * Lets the player feed up to four recyclable items into one piece of equipment to raise its level
 * and experience. The items can be unworn equipment other than the target, or exp books that still
 * have units left. Picking items by hand, by auto-select or by clearing a slot changes the
 * ToRecycle slots. CalcUpgradeResult then works out the level and experience those items would
 * give, and the preview animator is pointed at that result. OnUpgradeClicked checks the request
 * and sends an OpEquipUpgrade; on success, UpgradeCallback empties the slots and moves the upgrade
 * animator to the new values. Each frame OnUpdate advances both animators, redraws labels when the
 * page is dirty, and rebuilds the item grid when m_NeedRearrange is set.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

public class EquipUpgradePage : BasePage
{
    /// <summary>
    /// Number of source slots; ToRecycle and the m_ToRecycle* UI arrays are indexed from 0 up to
    /// this count.
    /// </summary>
    private const int NumSources = 4;

    public UISprite m_EquipPreviewSprite;
    public UISprite m_EquipPreviewBolder;
    public UILabel m_EquipNameLabel;
    public UILabel m_EquipQualityLabel;
    public UILabel m_EquipLevelLabel;
    public GameObject m_EquipLevelNextGo;
    public UILabel m_EquipLevelNextLabel;

    public UILabel[] m_EquipEffectDescLabel;
    public UILabel[] m_EquipEffectLabel;
    public GameObject[] m_EquipEffectNextGo;
    public UILabel[] m_EquipEffectNextLabel;
    public UISlider m_EquipExpNextBar;
    public UISlider m_EquipExpBar;

    public GameObject m_ChooseSourceTip;

    public UISprite[] m_ToRecycleSprites;
    public UISprite[] m_ToRecycleFrames;
    public UILabel[] m_ToRecycleLevels;

    public GameObject m_GridGo;
    public GameObject m_AlignerPrefab;
    public GameObject m_PropItemPrefab;
    public AudioClip m_UpgradeSound;
    public GameObject m_UpgradeEffect;
    public GameObject m_UpgradeBarEffect;

    public string m_EquipAlreadyMaxLevelTip = "Already Max Leveled";
    public string m_SelectHigherQualityAsSource = "Select higher quality as source";
    public string m_SelectHighestLevelAsSource = "Select highest level as source";
    public string m_AtLeastSelectOneSource = "At Least Select One Source";
    public string m_SourceIsFull = "Sources are full";
    public float m_LevelAniInterval = 0.3f;
    public float m_ExpAniInterval = 0.5f;

    /// <summary>
    /// Source slots, where null means empty. One exp-book entry can fill several slots, one per
    /// unit taken, while an equipment entry fills at most one slot, checked by reference.
    /// </summary>
    private PropItemCtrlData[] ToRecycle = new PropItemCtrlData[4];
    /// <summary>
    /// Candidates rebuilt by RearrangeItems, with exp books first; book entries keep counting down
    /// Number as units go into slots.
    /// </summary>
    private List<PropItemCtrlData> m_AllRecyclables = new List<PropItemCtrlData>(); 
    private List<GameObject> m_ItemAligners = new List<GameObject>();
    private List<PropItemCtrl> m_PropCtrlItems = new List<PropItemCtrl>();
    
    public EquipData EquipToUpgrade { get; set; }

    public static EquipUpgradePage Ins;

    /// <summary>
    /// The preview animator shows the level the current selection would reach. The upgrade animator
    /// shows the real level and only moves after a successful upgrade.
    /// </summary>
    private ExpLvAnimator m_PreviewAnimator;
    private ExpLvAnimator m_UpgradeAnimator;

    /// <summary>
    /// Starts true and is set again on entry and after an upgrade, so OnUpdate rebuilds the grid
    /// from the player's assets.
    /// </summary>
    private bool m_NeedRearrange = true;
    /// <summary>
    /// Last AniLv seen from the upgrade animator. OnEnterBegin syncs it before the first
    /// UpdateAnimation, so entering the page plays no level-up sound.
    /// </summary>
    private int _cachedLv = -1; 

    public override void Awake()
    {
        base.Awake();
        Ins = this;

        m_PreviewAnimator = new PreviewAnimator(m_LevelAniInterval, m_ExpAniInterval);
        m_UpgradeAnimator = new UpgradeAnimator(m_ExpAniInterval);
    }

    /// <summary>
    /// Puts the item into the first empty slot, recomputes the result and retargets the preview.
    /// Returns false with nothing changed when all slots are filled; callers check for duplicates
    /// themselves.
    /// </summary>
    private bool AddSource(PropItemCtrlData r)
    {
        for (int i = 0; i < NumSources; ++i)
        {
            if (ToRecycle[i] == null)
            {
                ToRecycle[i] = r;
                CalcUpgradeResult();
                m_PreviewAnimator.SetTarget(DestLevel, DestExp);
                return true;
            }
        }

        return false;
    }

    private bool SourceFull()
    {
        for (int i = 0; i < NumSources; ++i)
        {
            if (ToRecycle[i] == null)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Written by CalcUpgradeResult and read as the target for the animators.
    /// </summary>
    private int DestExp;
    private int DestLevel;

    /// <summary>
    /// Picks the cheapest candidate. It skips books with no units left, equipment already in a
    /// slot, and equipment whose Quality is at least the target's. Any book beats any equipment,
    /// and within each kind the lowest RecycleExp wins. For example, with books at 100 and 50 and
    /// an equipment at 20, the book at 50 is chosen. Returns null when nothing qualifies.
    /// </summary>
    private PropItemCtrlData AutoSelectSource()
    {
        PropItemCtrlData result = null;
  
        for (int i = 0; i < m_AllRecyclables.Count; ++i)
        {
            PropItemCtrlData prop = m_AllRecyclables[i];

            ExpBookData bookData = prop.Prop as ExpBookData;
            if (bookData != null)
            {
                // A book whose Number has reached 0 has all its units already in slots.
                if (prop.Number <= 0)
                    continue;
            }
            else
            {
                bool selected = false;
                foreach (var r in ToRecycle)
                {
                    if (prop == r)
                    {
                        selected = true;
                        break;
                    }
                }
                if (selected)
                    continue;
            
                EquipData ed = prop.Prop as EquipData;
                if (ed.Quality >= EquipToUpgrade.Quality)
                    continue;
            }

            if (result == null)
            {
                result = prop;
            }
            else if (prop.Prop.DataType == QsType.EquipExpBook)
            {
                if (result.Prop.DataType != QsType.EquipExpBook)
                {
                    result = prop;
                }
                else
                {
                    ExpBookData lastBookData = result.Prop as ExpBookData;
                    ExpBookData newBookData = prop.Prop as ExpBookData;
                    if (newBookData.RecycleExp < lastBookData.RecycleExp)
                    {
                        result = prop;
                    }
                }
            }
            else
            {
                // A piece of equipment never replaces a book that is already the choice.
                if (result.Prop.DataType == QsType.EquipExpBook)
                    continue;

                EquipData ed1 = result.Prop as EquipData;
                EquipData ed2 = prop.Prop as EquipData;
                if (ed2.RecycleExp < ed1.RecycleExp)
                {
                    result = prop;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Each pass either fills one slot or stops, so the loop ends after at most NumSources
    /// additions. Lowering a book's Number makes later passes skip a used-up book, and equipment
    /// already in a slot is excluded by AutoSelectSource.
    /// </summary>
    public void OnAutoSelectClicked()
    {
        while (true)
        {
            PropItemCtrlData prop = AutoSelectSource();
            if (prop == null)
                break;

            if (AddSource(prop))
            {
                if (prop.Prop.DataType == QsType.EquipExpBook)
                    prop.Number--;
            }
            else
                break;
        }
        
        // Grid highlights are updated in one pass afterwards, because AddSource does not touch the
        // item controls.
        UpdateSelection();

        Dirty = true;
    }

    private void OnItemSelected(object sender)
    {
        PropItemCtrl itemCtrl = sender as PropItemCtrl;
        // Every selection must be IRecyclable, because CalcUpgradeResult reads RecycleExp from
        // each slot.
        if (!(itemCtrl.PropData.Prop is IRecyclable))
        {
            Debuger.LogError("The source sould be recyclable");
            return;
        }

        if (SourceFull())
        {
            ShowTips(m_SourceIsFull, false);
            return;
        }

        EquipData ed = itemCtrl.PropData.Prop as EquipData;
        if (ed != null)
        {
            if (ed.Quality > EquipToUpgrade.Quality)
            {
                ShowTips(m_SelectHigherQualityAsSource, false);
            }
            else if (ed.ColorGrade >= 3)
            {
                ShowTips(m_SelectHighestLevelAsSource, false);
            }
        }
        
        bool added = false;
        // Countable items (books) can be added again on every click while Number is above 0, one
        // unit each time. Non-countable equipment is added only if no slot already holds the same
        // entry.
        ICountable cois = itemCtrl.PropData.Prop as ICountable;
        if (cois != null)
        {
            if (itemCtrl.PropData.Number > 0)
            {
                added = AddSource(itemCtrl.PropData);
                if (added)
                {
                    itemCtrl.PropData.Number--;
                    itemCtrl.IsSelected = true;
                    itemCtrl.Dirty = true;
                }
            }
        }
        else
        {
            bool selected = false;
            foreach (var r in ToRecycle)
            {
                if (r == itemCtrl.PropData)
                {
                    selected = true;
                    break;
                }
            }

            if (!selected)
            {
                added = AddSource(itemCtrl.PropData);
            }
            
            if (added)
            {
                itemCtrl.IsSelected = true;
                itemCtrl.Dirty = true;
            }
        }

        Dirty = true;
    }
    
    /// <summary>
    /// Sets IsSelected on every grid item from whether its data sits in any slot. Only the items
    /// that end up selected are also marked Dirty.
    /// </summary>
    private void UpdateSelection()
    {
        for (int i = 0; i < m_PropCtrlItems.Count; ++i)
        {
            bool flag = false;
            for (int j = 0; j < ToRecycle.Length; j++)
            {
                if (m_PropCtrlItems[i].PropData == ToRecycle[j])
                {
                    flag = true; break;
                }
            }
            m_PropCtrlItems[i].IsSelected = flag;
            if (flag)
                m_PropCtrlItems[i].Dirty = true;
        }
    }

    /// <summary>
    /// EquipToUpgrade must be set before the page is entered. Both animators start from the
    /// equipment's current Level and Exp.
    /// </summary>
    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();
        
        CalcUpgradeResult();

        var em = ModelHub.Ins.GetModel<EquipModel>(EquipToUpgrade.ProtoID);
        m_PreviewAnimator.SetEquipModel(em);
        m_UpgradeAnimator.SetEquipModel(em);

        m_PreviewAnimator.SetCurrent(EquipToUpgrade.Level, EquipToUpgrade.Exp);        
        m_UpgradeAnimator.SetCurrent(EquipToUpgrade.Level, EquipToUpgrade.Exp);

        // Syncing the cached level first means the UpdateAnimation below sees no level change and
        // plays no effect.
        _cachedLv = m_UpgradeAnimator.AniLv;

        UpdateAnimation();
        
        Refresh(null);

        m_NeedRearrange = true;
   }

    /// <summary>
    /// Empties every slot and destroys the grid. Input is turned back on, since UpdateAnimation
    /// turns it off while an upgrade is animating.
    /// </summary>
    protected override void OnExitBegin()
    {
        base.OnExitBegin();

        for (int i = 0; i < ToRecycle.Length; ++i)
            ToRecycle[i] = null;
        
        RemoveAllItems();

        ProcessInput(true);
    }

    /// <summary>
    /// Adds the equipment's own Exp to the RecycleExp of every filled slot. Singleton models are
    /// looked up by ProtoID alone; others are looked up by ProtoID and InsID as equipment.
    /// </summary>
    private void CalcUpgradeResult()
    {
        /// 经验合计
        int totalExpAvail = EquipToUpgrade.Exp;       
        for (int i = 0; i < ToRecycle.Length; ++i)
        {
            if (ToRecycle[i] == null)
                continue;
            IBaseModel bm = ModelHub.Ins.GetModel<IBaseModel>(ToRecycle[i].Prop.ProtoID);
            if (bm.Singleton)
            {
                IRecyclable recycleInfo = Player.Ins.Asset.GetObject<IRecyclable>(ToRecycle[i].Prop.ProtoID);
                totalExpAvail += recycleInfo.RecycleExp;
            }
            else
            {
                EquipData ed = ToRecycle[i].Prop as EquipData;
                IRecyclable recycleInfo = Player.Ins.Asset.GetObject<IRecyclable>(ed.ProtoID, ed.InsID);
                totalExpAvail += recycleInfo.RecycleExp;
            }
        }

        // It then simulates levelling by changing EquipToUpgrade.Level for a while. LvUpExpCost
        // and IsMaxLevel are read again after each increment, and the original values are restored
        // at the end.
        int actualExp = EquipToUpgrade.Exp;
        int actualLevel = EquipToUpgrade.Level;
        // Example: Exp 30 plus 100 from the slots gives 130, with costs of 50 and then 80. After
        // 130−50 = 80 the level rises by one; after 80−80 = 0 it rises again. The result is two
        // levels higher with DestExp 0.
        while (!EquipToUpgrade.IsMaxLevel && totalExpAvail >= EquipToUpgrade.LvUpExpCost)
        {
            totalExpAvail -= EquipToUpgrade.LvUpExpCost;
            EquipToUpgrade.Level++;
        }
        // At max level any leftover experience is thrown away, so DestExp becomes 0.
        if (EquipToUpgrade.IsMaxLevel == false)
        {
            DestExp = totalExpAvail;
        }
        else
        {
            DestExp = 0;
        }
        DestLevel = EquipToUpgrade.Level;

        // The restore must come before anything else reads EquipToUpgrade, or the page would show
        // the simulated level as real.
        EquipToUpgrade.Exp = actualExp;
        EquipToUpgrade.Level = actualLevel;
    }

    /// <summary>
    /// Advances both animators. Each time the upgrade animator's shown level changes, it plays the
    /// upgrade sound and spawns the bar effect under the next-exp bar, copying the prefab's local
    /// transform.
    /// </summary>
    private void UpdateAnimation()
    {
        m_PreviewAnimator.Update();
        m_UpgradeAnimator.Update();
        if (_cachedLv != m_UpgradeAnimator.AniLv)
        {
            if (_cachedLv != -1)
            {
                NGUITools.PlaySound(m_UpgradeSound, 1.0f, 1.0f);
                if (m_UpgradeBarEffect != null)
                {
                    GameObject go = PoolSpawner.Spawn(m_UpgradeBarEffect.gameObject, null);
                     go.transform.parent = m_EquipExpNextBar.transform;
                     go.transform.localPosition = m_UpgradeBarEffect.transform.localPosition;
                     go.transform.localRotation = m_UpgradeBarEffect.transform.localRotation;
                     go.transform.localScale = m_UpgradeBarEffect.transform.localScale;
                }
            }
            _cachedLv = m_UpgradeAnimator.AniLv;
        }

        // Input stays off while the upgrade animation runs, so the player cannot change the
        // selection or upgrade again until it ends.
        if (m_UpgradeAnimator.IsAnimating())
        {
            ProcessInput(false);
        }
        else
        {
            ProcessInput(true);
        }
        
        m_EquipExpBar.value = m_UpgradeAnimator.AniExpRatio;
        // During the upgrade animation the preview bar is emptied, so only the real progress
        // shows.
        if (m_UpgradeAnimator.IsAnimating())
            m_EquipExpNextBar.value = 0.0f;
        else
        {
            m_EquipExpNextBar.value = m_PreviewAnimator.AniExpRatio;
        }

        EquipModel eq = ModelHub.Ins.GetModel<EquipModel>(EquipToUpgrade.ProtoID);

        // Levels are stored from zero and shown from one; for example, AniLv 4 with LevelMax 20
        // reads "5/20".
        m_EquipLevelLabel.text = (m_UpgradeAnimator.AniLv + 1).ToString() + "/" + EquipToUpgrade.LevelMax.ToString();
        m_EquipLevelNextLabel.text = (m_PreviewAnimator.AniLv + 1).ToString() + "/" + EquipToUpgrade.LevelMax.ToString();

        // Only as many effect rows as both the label array and the equipment's effect count allow
        // are filled.
        for (int i = 0; i < Mathf.Min(m_EquipEffectLabel.Length, EquipToUpgrade.GetEffectCnt()); ++i)
        {
            m_EquipEffectLabel[i].text = eq.GetEffectValue(m_UpgradeAnimator.AniLv, i);
            m_EquipEffectNextLabel[i].text = eq.GetEffectValue(m_PreviewAnimator.AniLv, i);
        }
    }

    /// <summary>
    /// Updates the static parts of the page: the target's icon, name, quality, effect names and the
    /// four slot icons. If no target is set, it logs an error and stops.
    /// </summary>
    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);

        // target equip.
        if (EquipToUpgrade == null)
        {
            Debuger.LogError("Equip Target is null");
            return;
        }

        bool empty = true;
        for (int i = 0; i < ToRecycle.Length; ++i)
        {
            if (ToRecycle[i] != null)
            {
                empty = false;
                break;
            }
        }
        m_ChooseSourceTip.SetActive(empty);

        for (int i = 0; i < m_EquipEffectDescLabel.Length; ++i)
        {
            m_EquipEffectDescLabel[i].gameObject.SetActive(i < EquipToUpgrade.GetEffectCnt());
        }

        for (int i = 0; i < m_EquipEffectLabel.Length; ++i)
        {
            m_EquipEffectLabel[i].gameObject.SetActive(i < EquipToUpgrade.GetEffectCnt());
        }

        for (int i = 0; i < m_EquipEffectNextGo.Length; ++i)
        {
            m_EquipEffectNextGo[i].gameObject.SetActive(i < EquipToUpgrade.GetEffectCnt());
        }

        // This pass decides the final state of the next-value rows, overriding the loop above. At
        // max level they are all hidden.
        if (EquipToUpgrade.IsMaxLevel)
        {
            m_EquipLevelNextGo.SetActive(false);
            for (int i = 0; i < m_EquipEffectNextGo.Length; ++i)
            {
                m_EquipEffectNextGo[i].SetActive(false);
            }
        }
        else
        {
            m_EquipLevelNextGo.SetActive(true);

            for (int i = 0; i < m_EquipEffectNextGo.Length; ++i)
            {
                m_EquipEffectNextGo[i].SetActive(i <  EquipToUpgrade.GetEffectCnt());
            }
        }

        m_EquipPreviewSprite.spriteName = EquipToUpgrade.UISpriteName;
        m_EquipPreviewBolder.spriteName = EquipToUpgrade.UIFrameName;
        UIDisplayData.Ins.SetLabelColor(m_EquipNameLabel, EquipToUpgrade.ColorGrade);
        m_EquipNameLabel.text = EquipToUpgrade.Name;
        m_EquipQualityLabel.text = EquipToUpgrade.Quality.ToString();

        for (int i = 0; i < Mathf.Min(m_EquipEffectDescLabel.Length, EquipToUpgrade.GetEffectCnt()); ++i)
        {
            m_EquipEffectDescLabel[i].text = EquipToUpgrade.GetEffectName(i) + ":";
        }

        // source
        for (int i = 0; i < NumSources; ++i)
        {
            if (ToRecycle[i] != null)
            {
                m_ToRecycleSprites[i].enabled = true;
                m_ToRecycleFrames[i].enabled = true;
                m_ToRecycleLevels[i].enabled = true;

                m_ToRecycleSprites[i].spriteName = ToRecycle[i].Prop.UISpriteName;
                m_ToRecycleFrames[i].spriteName = ToRecycle[i].Prop.UIFrameName;
                var ed = ToRecycle[i].Prop as EquipData;
                if (ed != null)
                {
                    m_ToRecycleLevels[i].text = "Lv" + (ed.Level + 1).ToString();
                }
                else
                {
                    m_ToRecycleLevels[i].text = string.Empty;
                }
            }
            else
            {
                m_ToRecycleSprites[i].enabled = false;
                m_ToRecycleFrames[i].enabled = false;
                m_ToRecycleLevels[i].enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Item controls are destroyed before the aligner rows that hold them, and both lists are
    /// cleared.
    /// </summary>
    private void RemoveAllItems()
    {  
        foreach (PropItemCtrl ctrl in m_PropCtrlItems)
        {
            NGUITools.Destroy(ctrl.gameObject);
        }
        m_PropCtrlItems.Clear();

        foreach (GameObject go in m_ItemAligners)
        {
            NGUITools.Destroy(go);
        }
        m_ItemAligners.Clear();
    }

    /// <summary>
    /// Collects unworn equipment other than the target, plus books with Number above 0, each in a
    /// new PropItemCtrlData. These are sorted and laid out in rows.
    /// </summary>
    private void RearrangeItems()
    {
        m_AllRecyclables.Clear();

        List<IGameProperty> equips = Player.Ins.Asset.GetObjects(QsType.Equip);
        foreach (IGameProperty prop in equips)
        {
            EquipData ed = prop as EquipData;
            if (prop == EquipToUpgrade)
                continue;
            if (ed.IsWore)
                continue;

            m_AllRecyclables.Add(new PropItemCtrlData(prop));
        }

        List<IGameProperty> expbooks = Player.Ins.Asset.GetObjects(QsType.EquipExpBook);
        foreach (IGameProperty prop in expbooks)
        {
            ICountable cois = prop as ICountable;
            if (cois.Number > 0)
            {
                m_AllRecyclables.Add(new PropItemCtrlData(prop));
            }
        }

        // Books come before equipment; books are ordered by ProtoID, and equipment by Quality
        // rising, then ProtoID. Example: a book with id 5, then equipment with quality 1, then
        // equipment with quality 3.
        m_AllRecyclables.Sort((t0, t1) =>
            {
                if (t0.Prop.DataType != t1.Prop.DataType)
                {
                    if (t0.Prop.DataType == QsType.EquipExpBook)
                        return -1;
                    else
                        return 1;
                }
                else
                {
                    if (t0.Prop.DataType == QsType.EquipExpBook)
                        return t0.Prop.ProtoID.CompareTo(t1.Prop.ProtoID);

                    EquipData e0 = t0.Prop as EquipData;
                    EquipData e1 = t1.Prop as EquipData;
                    if (e0.Quality != e1.Quality)
                    {
                        return e0.Quality.CompareTo(e1.Quality);
                    }

                    return e0.ProtoID.CompareTo(e1.ProtoID);
                }
            });

        RemoveAllItems();

        UIGrid uiGrid = m_AlignerPrefab.GetComponent<UIGrid>();
        int MaxItemPerLine = uiGrid.maxPerLine;
        GameObject currLine = null;
        // A new row starts every maxPerLine items, taken from the prefab's UIGrid. With 5 per
        // line, items 0 to 4 fill row one and item 5 opens row two.
        for (int i = 0; i < m_AllRecyclables.Count; ++i)
        {
            PropItemCtrlData prop = m_AllRecyclables[i];
            if (i % MaxItemPerLine == 0)
            {
                currLine = NGUITools.AddChild(m_GridGo, m_AlignerPrefab);
                m_ItemAligners.Add(currLine);
            }

            GameObject item = NGUITools.AddChild(currLine, m_PropItemPrefab);
            PropItemCtrl ctrl = item.GetComponent<PropItemCtrl>();
            m_PropCtrlItems.Add(ctrl);
            ctrl.m_SelectionStyle = PropItemCtrl.SelectionStyle.Check;
            ctrl.PropData = prop;
            // Clicks on grid items come back to OnItemSelected, which fills the slots.
            ctrl.PropEventHandler = OnItemSelected;
            ctrl.m_HightLightSelection = true;
            ctrl.m_ShowPropPickPageOnClick = false;
            ctrl.TriggerEnter();
        }

        // Scrolling returns to the start after every rebuild.
        UIScrollView uiScrollView = m_GridGo.GetComponentInParent<UIScrollView>();
        if (uiScrollView != null)
        {
            uiScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// The order within a frame is: animate, redraw if dirty and clear the flag, rebuild if needed,
    /// then reposition the grid every frame.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        UpdateAnimation();

        if (m_Dirty)
        {
            Refresh(null);
            m_Dirty = false;
        }

        if (m_NeedRearrange)
        {
            RearrangeItems();
            m_NeedRearrange = false;
        }

        UIGrid grid = m_GridGo.GetComponent<UIGrid>();
        grid.Reposition();
    }

    /// <summary>
    /// IntParam is the slot index from 0 to 3, and an empty slot is ignored. Clearing a countable
    /// slot gives its unit back to the entry's Number. The preview and grid highlights are then
    /// brought into line with the remaining slots.
    /// </summary>
    public void OnToRecychleItemClicked(QsUIParam param)
    {
        if (ToRecycle[param.IntParam] == null)
            return;

        ICountable cois = ToRecycle[param.IntParam].Prop as ICountable;
        if (cois != null)
        {
            ToRecycle[param.IntParam].Number++;
        }
        ToRecycle[param.IntParam] = null; 
        CalcUpgradeResult();
        m_PreviewAnimator.SetTarget(DestLevel, DestExp);
        UpdateSelection();

        Dirty = true;
    }

    /// <summary>
    /// Checks, in order: max level, enough of asset 10001 for LvUpCoinCost, and at least one filled
    /// slot. Each failure shows a tip and stops.
    /// </summary>
    public void OnUpgradeClicked()
    {
        if (EquipToUpgrade.IsMaxLevel)
        {
            ShowTips(m_EquipAlreadyMaxLevelTip, false);
            return;
        }

        if (!Player.Ins.Asset.Exist(10001, EquipToUpgrade.LvUpCoinCost))
        {
            QsError err = new QsError(ECode.NOT_ENOUGH, 10001, 1);
            ShowTips(err.Description, false);
            return;
        }

        bool isHasSourceEquip = false;
        for (int i = 0; i < ToRecycle.Length; ++i)
        {
            if (ToRecycle[i] != null)
            {
                isHasSourceEquip = true;
                break;
            }
        }
        if (!isHasSourceEquip)
        {
            ShowTips(m_AtLeastSelectOneSource, false);
            return;
        }

        // Builds two parallel arrays with one entry per filled slot: the ProtoID, plus the InsID
        // for equipment or 1 for countable items. Three slots holding the same book therefore send
        // its ProtoID three times.
        List<int> sourceProtoId = new List<int>();
        List<int> sourceInsId = new List<int>();
        for (int i = 0; i < ToRecycle.Length; ++i)
        {
            if (ToRecycle[i] == null)
                continue;
            if (ToRecycle[i].Prop is ICountable)
            {
                sourceProtoId.Add(ToRecycle[i].Prop.ProtoID);
                sourceInsId.Add(1);
            }
            else
            {
                IGameProperty gp = ToRecycle[i].Prop;
                sourceProtoId.Add(ToRecycle[i].Prop.ProtoID);
                sourceInsId.Add(gp.InsID);
            }

        }

        var op = new OpEquipUpgrade(
            EquipToUpgrade.ProtoID,
            EquipToUpgrade.InsID,
            sourceProtoId.ToArray(),
            sourceInsId.ToArray(),
            EquipToUpgrade.LvUpCoinCost
            );
        op.Execute();
        // The page waits on the operation, and its result arrives in UpgradeCallback.
        PageManager.WaitOperation(op, UpgradeCallback, true);
    }

    public void UpgradeCallback(IOperation op)
    {
        if (op.Result.IsAllRight)
        {
            // clear
            for (int i = 0; i < NumSources; ++i)
                ToRecycle[i] = null;

            // With every slot empty, the result comes from EquipToUpgrade's own Level and Exp
            // alone. It becomes the upgrade animator's target and the preview's new starting
            // point.
            CalcUpgradeResult();
            m_UpgradeAnimator.SetTarget(DestLevel, DestExp);
            m_PreviewAnimator.SetCurrent(DestLevel, DestExp);

            if (m_UpgradeEffect != null)
            {
                GameObject go = PoolSpawner.Spawn(m_UpgradeEffect.gameObject, null);
                go.transform.parent = m_EquipPreviewBolder.transform;
                go.transform.localPosition = m_UpgradeEffect.transform.localPosition;
                go.transform.localRotation = m_UpgradeEffect.transform.localRotation;
                go.transform.localScale = m_UpgradeEffect.transform.localScale;
            }

            Dirty = true;
            m_NeedRearrange = true;
        }
        else
        {
            // Failures go to the shared handler, which is given this callback again.
            HandleCommonException(op, UpgradeCallback);
        }
    }
}
