/*
 * Popup for one battle field, chosen by the ProtoID in the page event, showing its stars,
 * strengths, key cost, tickets, drops and wipe-out controls. Starting a battle needs the split
 * asset bundles present, or the one setup allowed without them, or else the download page opens; a
 * weaker player goes through BattleConfirmPage first. A successful OpBattleEnter records a level
 * start under a mode-prefixed name, sets RootScene's mode and level and loads the main game scene.
 * A successful wipe-out fills BattleWipeOutPage with drops and coin and pops it.
 */
using IxvaZo;
using FendaTix;
using UnityEngine;

public class BattleDetailPage : BasePage
{
    public static BattleDetailPage Ins;

    public UILabel m_Title;
    public UILabel m_EnemyStrength;
    public UILabel m_MyStrength;
    public UILabel m_KeyConsume;
    public UILabel m_TimesLeft;
    public UILabel m_Description;

    public ModelListCtrl m_ModelList;

    public string m_OutOfTicketTip = "Out of Tickets";

    protected BattleField m_BattleAttached;

    public GameObject[] m_Start;
    
    public UIButton   m_WipeOutCardActive;
    public GameObject m_WipeOutCardItem;
    public UILabel    m_WipeOutCardCount;
    public UILabel    m_LabelWipe;
    
    public string m_Infinite;
    public Color  m_StrenghEnoughColor;
    public Color  m_StrenghNotEnoughColor;
    
    public override void Awake()
    {
        base.Awake();
        Ins = this;
    }

    public override void OnEnter(BasePage.PageEvent p)
    {
        // IntParam 0 or -1 keeps the previously attached field, so OnEnterBegin shows that one
        // again.
        if (p != null && p.IntParam != 0 && p.IntParam != -1)
        {
            m_BattleAttached = ModelHub.Ins.GetModel<BattleField>(p.IntParam);
        }
        base.OnEnter(p);
    }

    protected override void OnEnterBegin()
    {
        base.OnEnterBegin();

        m_Title.text = m_BattleAttached.Name;

        FieldRecord record = Player.Ins.Records.GetFieldRecord(m_BattleAttached.ProtoID);
        // At most one star object is active, at index BattleState - 1: BattleState 3 lights
        // m_Start[2], and 0 lights none.
        for (int i = 0; i < m_Start.Length; i++)
        {
            m_Start[i].SetActive(i == record.BattleState - 1);
        }

        if (m_BattleAttached.ModeId == 100004)
        {
            m_WipeOutCardItem.SetActive(false);
            m_LabelWipe.gameObject.SetActive(false);
        }
        else
        {
            m_WipeOutCardItem.SetActive(true);
            // Wipe-out is enabled only at BattleState 3; the wipe label shows for states 0 to 2
            // and is hidden for 3 and any other value.
            m_WipeOutCardActive.isEnabled = record.BattleState == 3;
            if (record.BattleState >= 0 && record.BattleState < 3)
            {
                m_LabelWipe.gameObject.SetActive(true);
            }
            else
            {
                m_LabelWipe.gameObject.SetActive(false);
            }
        }

        // The wipe-out card count is read from the player's assets and turns red at zero.
        ICountable wipeOutCard = Player.Ins.Asset.GetObject<ICountable>(72001);
        m_WipeOutCardCount.text = wipeOutCard.Number.ToString();
        if(wipeOutCard.Number == 0)
        {
            m_WipeOutCardCount.color = Color.red;
        }
        else
        {
            m_WipeOutCardCount.color = Color.white;
        }

        // FinalAbility is truncated to int both here and in OnBattleStart, so the colour and the
        // confirm decision use the same number; equal strength counts as enough.
        int myStrength = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
        m_MyStrength.text = myStrength.ToString();
        m_EnemyStrength.text = m_BattleAttached.EnemyStrength.ToString();
        if (myStrength >= m_BattleAttached.EnemyStrength)
        {
            m_MyStrength.color = m_StrenghEnoughColor;
        }
        else
        {
            m_MyStrength.color = m_StrenghNotEnoughColor;
        }

        m_KeyConsume.text = "x" + m_BattleAttached.KeyRequired.ToString();

        int ticketLeft = BattleUtilities.GetFieldTicket(m_BattleAttached.ProtoID);
        // A value of -1 from GetFieldTicket shows m_Infinite; 0 shows in red.
        if (ticketLeft == -1)
        {
            m_TimesLeft.text = m_Infinite;
        }
        else if (ticketLeft == 0)
        {
            m_TimesLeft.text = UIUtilities.ColorNumeric(ticketLeft.ToString(), UIUtilities.UIFontColor.Red);
        }
        else
        {
            m_TimesLeft.text = ticketLeft.ToString();
        }
        m_Description.text = m_BattleAttached.Desc;

        // The drop list is reset and refilled on each entry, and Dirty is set only after Models
        // holds every drop.
        m_ModelList.Reset();
        foreach (int drop in m_BattleAttached.DropList)
        {
            m_ModelList.Models.Add(drop);
        }
        m_ModelList.HoldPage = this;
        m_ModelList.Dirty = true;
    }

    void EnterBattleCallback(IOperation op)
    {
        if (op.Result.HasError)
        {
            // Only the error pair eCode 1 with pCode 2 shows the out-of-ticket tip; any other
            // error goes to HandleCommonException with this callback.
            if (op.Result.eCode == 1 && op.Result.pCode == 2)
            {
                ShowTips(m_OutOfTicketTip, false);
            }
            else
            {
                HandleCommonException(op, EnterBattleCallback);
            }
        }
        else
        {
            PageManager.Save(1);
            
            // For example, ProtoID 101 named Cave becomes 101_Cave, and in eBattleHard mode
            // Hard_101_Cave; modes not listed keep the name with no prefix.
            string BattleName = m_BattleAttached.ProtoID + "_" + m_BattleAttached.Name;

            switch ( m_BattleAttached.InGameSceneMode ) 
            {
                case SceneMode.eCoinTraining:
                BattleName = "CoinTraining_"+BattleName;
                break;
                case SceneMode.eEquipTraining:
                BattleName = "EquipTraining_"+BattleName;
                break;
                case SceneMode.eGemTraining:
                BattleName = "GemTraining_"+BattleName;
                break;
                case SceneMode.eBattleNormal:
                BattleName = "Normal_"+BattleName;
                break;
                case SceneMode.eBattleHard:
                BattleName = "Hard_"+BattleName;
                break;
            }
            DCLevels.begin(BattleName);
            // Mode and level are stored on RootScene before the MainGame load starts.
            RootScene.CurrentSceneMode = m_BattleAttached.InGameSceneMode;
            RootScene.CurrentLevelID = m_BattleAttached.InGameLevelID;
            RedirectScene.LoadLevel(RedirectScene.SceneName.MainGame, 0.3f);
        }
    }

    void DoBattleStart()
    {
        QsNetOperation op = new OpBattleEnter(m_BattleAttached.ProtoID);
        op.Execute();
        WaitOperation(op, EnterBattleCallback, true);
    }

    /// <summary>
    /// Returns true whenever the split bundle files exist. Without them, entry is allowed only for
    /// chapter 100101 with active knight 20001 and a pet that is absent or has ProtoID 0 or 30001;
    /// any other setup returns false, and OnBattleStart then opens the download page.
    /// </summary>
    private bool CheckEnterCondition()
    {
        //检查资源文件是否加载
        if (!DownloadSplitBundlesPage.CheckSplitBundlesFileExists())
        {
            //当前战斗是否是第一关
            if(m_BattleAttached.ChapterId != 100101 )//普通
            {
                return false;
            }
            //不是骑士不去加载资源
            if(Player.Ins.Asset.ActiveKnight.ProtoID != 20001)
            {
                return false;
            }
            //不是三叔不去加载资源
            if(Player.Ins.Asset.ActivePet != null  
                && Player.Ins.Asset.ActivePet.ProtoID != 0 
                && Player.Ins.Asset.ActivePet.ProtoID != 30001)
            {
                return false;
            }
            Debug.Log("======================m_BattleAttached.ChapterId = " + m_BattleAttached.ChapterId);
        }

        return true;
    }

    #region UI Event Callback

    public void OnBattleStart()
    {
        if (CheckEnterCondition())
        {
            if ((int)Player.Ins.Asset.ActiveKnight.FinalAbility >= m_BattleAttached.EnemyStrength)
            {
                DoBattleStart();
            }
            else
            {
                // With this delegate, BattleConfirmPage's continue button closes itself and then
                // sends the same enter request as the direct path.
                BattleConfirmPage.Ins.OnContinueClicked = new EventDelegate(DoBattleStart);
                PageManager.PopUp(BattleConfirmPage.Ins, null);
            }
        }
        else
        {
            PageManager.PopUp(DownloadSplitBundlesPage.Ins, null);
        }
    }

    #endregion

    void WipeOutCallback(IOperation op)
    {
        if (op.Result.HasError)
        {
            if (op.Result.eCode == 1 && op.Result.pCode == 2)
            {
                ShowTips(m_OutOfTicketTip, false);
            }
            else
            {
                HandleCommonException(op, WipeOutCallback);
            }
        }
        else
        {
            OpBattleWipeout wipeOutOp = (OpBattleWipeout)op;
            // Old results are cleared before the response is copied in, since the lists on
            // BattleWipeOutPage persist between uses.
            BattleWipeOutPage.Ins.Reset();

            // RspTreasureIds and RspTreasuerCount are read at the same index, so m_Drops and
            // m_DropsNums stay paired; the counts array must be at least as long as the ids array.
            for (int wipeOutIdx = 0; wipeOutIdx < wipeOutOp.RspTreasureIds.Length; wipeOutIdx++)
            {
                int protoId = wipeOutOp.RspTreasureIds[wipeOutIdx];
                BattleWipeOutPage.Ins.m_Drops.Add(protoId);
                BattleWipeOutPage.Ins.m_DropsNums.Add(wipeOutOp.RspTreasuerCount[wipeOutIdx]);
            }

            BattleWipeOutPage.Ins.m_CoinGet = wipeOutOp.TotalCoinGain;

            // Passing ProtoID lets the wipe-out page attach the same field in its OnEnter.
            BasePage.PageEvent pe = new PageEvent(m_BattleAttached.ProtoID);
            PageManager.PopUp(BattleWipeOutPage.Ins, pe);
        }
    }

    public void OnClickWipeOut()
    {
        QsNetOperation op = new OpBattleWipeout(m_BattleAttached.ProtoID, 1);
        op.Execute();
        WaitOperation(op, WipeOutCallback, true);
    }
}
