/*
 * Drives one lottery entry in the store: the cost and currency icon for a single draw and a ten
 * draw, the free-ticket timer, and the two buttons wired in Awake. Update repaints everything each
 * frame from m_LotteryData. A click sends a LotteryDraw operation that the store page waits on. On
 * success the draws become a RewardInfo list, which is handed to the reward page with this
 * lottery, and the page pops up with event 0 for one draw or 1 for ten.
 */
using UnityEngine;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;

public class LotteryStoreItemCtrl : MonoBehaviour {
    public UISprite m_OnceCostSprite;
    public UILabel  m_OnceCostLabel;
    public UIButton m_OnceButton;

    public UILabel  m_FreeTicketTimer;
    public bool     m_ShowOutOfFreeTicket;
    public string   m_FreeDrawText;
    public string   m_OutOfFreeTicketsToday;
    public string   m_OutOfFreeTicketsToday_VIP;
    public string   m_FreeTicketTimerFormat;
    public string   m_FreeTicketText;

    public UISprite m_TenCostSprite;
    public UILabel  m_TenCostLabel;
    public UIButton m_TenButton;

    [HideInInspector]
    public LotteryRewardPage m_RewardPage;
    [HideInInspector]
    public UIGrid            m_GridAligner;
    [HideInInspector]
    public BasePage          m_StorePage;
    [HideInInspector]
    public LotteryData m_LotteryData;

    void Awake() {
        m_OnceButton.onClick.Add(new EventDelegate(OnClickOnce));
        m_TenButton.onClick.Add(new EventDelegate(OnClickTenTimes));
    }

    void Update() {
        // When the player's VIP level entry has a nonzero LotteryFlag and the single-draw currency
        // is 10002, the out-of-tickets message is turned on and its text is replaced by the VIP
        // text. These fields stay overwritten from then on.
        if (VipLevelInfo.Ins.vipLevelMap[Player.Ins.VipLevel].LotteryFlag != 0 && m_LotteryData.OnceCurrency == 10002) {
            m_ShowOutOfFreeTicket       = true;
            m_OutOfFreeTicketsToday     = m_OutOfFreeTicketsToday_VIP; 
        }

        // A free ticket hides the currency icon and shows the free-draw text in place of a cost.
        if (m_LotteryData.FreeTicketCnt > 0) {
            m_FreeTicketTimer.text  = m_FreeTicketText;

            m_OnceCostSprite.enabled = false;
            m_OnceCostLabel.text     = m_FreeDrawText;
        }
        else {
            m_OnceCostSprite.enabled = true;
            m_OnceCostSprite.spriteName = ModelHub.Ins.GetUISpriteNameSmall(m_LotteryData.OnceCurrency);
            
            m_OnceCostLabel.text        = m_LotteryData.OnceCost.ToString();

            // With the message turned on and no tickets left to generate today, the out-of-tickets
            // text replaces the timer.
            if (m_ShowOutOfFreeTicket && m_LotteryData.FreeTicketToGenTdy == 0) {
                m_FreeTicketTimer.text = m_OutOfFreeTicketsToday; 
            }
            else {
                int timeTillNextCycle = m_LotteryData.GetNextKeyTimeInSeconds();

                // A positive number of seconds shows as a countdown in the timer format; zero or
                // less shows the free-ticket text.
                if (timeTillNextCycle > 0) {
                    m_FreeTicketTimer.text  = string.Format(m_FreeTicketTimerFormat, UIUtilities.ValueToString(timeTillNextCycle, UIUtilities.NumericFormat.TimeSpan));
                }
                else {
                    m_FreeTicketTimer.text  = m_FreeTicketText;
                }
            }
        }

        m_TenCostSprite.spriteName  = ModelHub.Ins.GetUISpriteNameSmall(m_LotteryData.TenCurrency);
        m_TenCostLabel.text         = m_LotteryData.TenCost.ToString();
    }

    void ShowLotteryResultOnce(IOperation op) {
        if (op.Result.IsAllRight) {

            // Only the first reward is passed on for a single draw.
            LotteryData.LotteryDraw draw = (LotteryData.LotteryDraw)op;

            List<LotteryRewardPage.RewardInfo> infoList = new List<LotteryRewardPage.RewardInfo>();

            LotteryRewardPage.RewardInfo info = new LotteryRewardPage.RewardInfo();
            info.RewardID    = draw.Rewards[0].TargetId;
            info.RewardParam = draw.Rewards[0].Param;
            info.OverrideID  = draw.Rewards[0].OverrideId;
            info.OverrideParam = draw.Rewards[0].OverrideParam;
            infoList.Add(info);

            BasePage.PageEvent pe = new BasePage.PageEvent(0);

            m_RewardPage.SetRewardInfo(infoList);
            // The reward page gets this lottery so its chest effect and its own redraw buttons use
            // the same lottery.
            m_RewardPage.m_LotteryData = m_LotteryData;

            m_StorePage.PageManager.PopUp(m_RewardPage, pe);
        } 
        else {
            // On failure the store page's handler receives this same method as its callback.
            m_StorePage.HandleCommonException(op, ShowLotteryResultOnce);

            return;
        }
    }

    void ShowLotteryResultTens(IOperation op) {
        if (op.Result.IsAllRight) {

            LotteryData.LotteryDraw draw = (LotteryData.LotteryDraw)op;

            List<LotteryRewardPage.RewardInfo> infoList = new List<LotteryRewardPage.RewardInfo>();
            // Every reward of the ten draw becomes one RewardInfo, in the server's order.
            for (int i = 0; i < draw.Rewards.Length; ++i) {
                LotteryRewardPage.RewardInfo info = new LotteryRewardPage.RewardInfo();
                info.RewardID    = draw.Rewards[i].TargetId;
                info.RewardParam = draw.Rewards[i].Param;
                info.OverrideID  = draw.Rewards[i].OverrideId;
                info.OverrideParam = draw.Rewards[i].OverrideParam;
                infoList.Add(info);
            }

            BasePage.PageEvent pe = new BasePage.PageEvent(1);

            m_RewardPage.SetRewardInfo(infoList);
            m_RewardPage.m_LotteryData = m_LotteryData;

            m_StorePage.PageManager.PopUp(m_RewardPage, pe);
        }
        else {
            m_StorePage.HandleCommonException(op, ShowLotteryResultTens);

            return;
        }
    }

    public void OnClickOnce() {
        QsNetOperation op = new LotteryData.LotteryDraw(m_LotteryData, LotteryData.LotteryMethod.Once);

        op.Execute();

        // ShowLotteryResultOnce receives the result when the operation completes.
        m_StorePage.WaitOperation(op, ShowLotteryResultOnce, true);

    }

    

    public void OnClickTenTimes() {

        QsNetOperation op = new LotteryData.LotteryDraw(m_LotteryData, LotteryData.LotteryMethod.TenTimes);

        op.Execute();

        m_StorePage.WaitOperation(op, ShowLotteryResultTens, true);

        // The do/while(false) block lets each break skip the log. The first-ten-draw event is
        // logged only when the ten-draw currency is the player's diamond and the key is not yet
        // done. It is logged as soon as the request is sent, before its result is known, and
        // setDone makes it happen once.
        do {
            if (m_LotteryData.TenCurrency != Player.Ins.Asset.Diamond.ProtoID) {
                break;
            }

            if (!FirstLogData.Ins.isNeverDone("KeyFirstLottery10")) {
                break;
            }

            FirstEventNodeLogger.Ins.DoLog("FirstLottery10");
            FirstLogData.Ins.setDone("KeyFirstLottery10");
        }
        while (false);
    }
}
