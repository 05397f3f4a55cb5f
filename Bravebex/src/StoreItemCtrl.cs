/*
 * Drives one store offer. Refresh fills in the sprites, name and count, and price, plus a
 * description that reports a first-time bonus, an ownership limit or the remaining daily trades;
 * for some targets it first overrides limits from the VIP table. OnClickBuy splits on the source
 * item: id 10003 goes through ChannelSDKManage payment, which needs the store product list first.
 * Other sources are checked against the limits and sent as a MakeDeal operation through the store
 * page. If the product list is not ready, StartGetProductList requests it, and Update polls each
 * frame until the store is ready or MAX_WAITING_TIME seconds of server time pass, then pays or
 * offers a retry.
 */
using System;
using UnityEngine;
public class StoreItemCtrl : MonoBehaviour
{
    private const int MAX_WAITING_TIME = 10; //in secs
    public UISprite m_TradeSprite;
    public UISprite m_RecommendSprite;
    public UILabel m_TargetNameAndCnt;
    public UISprite m_SourceSprite;
    public UILabel m_SourceCnt;
    public UILabel m_TradeDesc;
    public UILabel m_FirstTradeDesc;
    public GameObject m_FirstTradeGo;
    /// <summary>
    /// These strings are used as string.Format patterns; a pattern without matching placeholders
    /// ignores the extra arguments, as the defaults of m_DealSucceedTip and m_FirstTimeFormat do.
    /// </summary>
    public string m_SourceCntFormat = "{0}";
    public string m_TargetNumExceedLimitFormat = "{0} Number Exceed Limit";
    public string m_DailyDealNumLeftFormat = "You have {0} chances today";
    public string m_DailyDealNumExceedLimitFormat = "{0} deal num exceed limit";
    public string m_FirstTimeFormat = "First Time Double";
    public string m_DealSucceedTip = "Trade Success";
    public string m_DealFailTip = "Trade Fail";
    public string m_InTradableTips = "Intradable";

    public AudioItem m_BuySucceedSound;

    [HideInInspector]
    public StorePage m_StorePage;
    [HideInInspector]
    public IxvaZo.TradeData m_TradeData;

    /// <summary>
    /// True while a product list request is pending; Update polls only while it is set, and
    /// success, failure and cancel all clear it.
    /// </summary>
    private bool WaitingForProductList;
    /// <summary>
    /// Server timestamp when waiting began; Update compares it with QsTimeUtil.ServerTimeStamp.
    /// </summary>
    private float StartWaitingTime;
    

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // A sprite name that is null, empty or "Nil" falls back to the target model's own sprite.
        if (m_TradeData.UISpriteName != null
           && m_TradeData.UISpriteName != string.Empty
           && !m_TradeData.UISpriteName.Equals("Nil"))
        {
            m_TradeSprite.spriteName = m_TradeData.UISpriteName;
        }
        else
        {
            m_TradeSprite.spriteName = FendaTix.ModelHub.Ins.GetUISpriteName(m_TradeData.TarId);
        }

        m_RecommendSprite.gameObject.SetActive(m_TradeData.Recommended);
        var name = FendaTix.ModelHub.Ins.GetName(m_TradeData.TarId);
        // A target named "Key" with TarCnt 5 shows "Keyx5"; this text is also passed to payment as
        // the item title and into the tip messages.
        m_TargetNameAndCnt.text = string.Format("{0}x{1}", name, m_TradeData.TarCnt.ToString());
        m_SourceSprite.spriteName = FendaTix.ModelHub.Ins.GetUISpriteNameSmall(m_TradeData.SrcId);
        m_SourceCnt.text = string.Format(m_SourceCntFormat, m_TradeData.SrcCnt);
        m_TradeDesc.text = m_TradeData.Desc;

        int targetNum = IxvaZo.Player.Ins.Asset.Count(m_TradeData.TarId);

        // The VIP override runs before the description is chosen, and its result is stored back
        // into m_TradeData, so OnClickBuy checks the same limits.
        m_TradeData=OnVipTradeData(m_TradeData);//数据来自vip配置表
        // A TarFirstCnt of -1 means there is no first-time bonus. Otherwise, while no trade has
        // yet been made, the bonus row replaces the normal description and the recommend mark is
        // forced on. The bonus shown is TarFirstCnt - TarCnt, for example 200 - 100 = 100.
        if (m_TradeData.TarFirstCnt != -1 && m_TradeData.TotalExeNum == 0)
        {
            m_RecommendSprite.gameObject.SetActive(true);
            m_TradeDesc.gameObject.SetActive(false);
            m_FirstTradeGo.SetActive(true);
            m_FirstTradeDesc.text = string.Format(m_FirstTimeFormat, m_TradeData.TarFirstCnt - m_TradeData.TarCnt, name);
        }
        else
        {
            m_TradeDesc.gameObject.SetActive(true);
            m_FirstTradeGo.SetActive(false);
            // A limit of -1 means no limit. At or above the ownership limit the description says
            // so; otherwise, with a daily cap, it shows DailyExeMax - DailyExeNum (for example 5 -
            // 2 = 3); with neither, it is blank.
            if (m_TradeData.TarCntLimit != -1 && targetNum >= m_TradeData.TarCntLimit)
            {
                m_TradeDesc.text = string.Format(m_TargetNumExceedLimitFormat, name);
            }
            else if (m_TradeData.DailyExeMax != -1)
            {
                if (m_TradeData.DailyExeNum >= m_TradeData.DailyExeMax)
                {
                    m_TradeDesc.text = string.Format(m_DailyDealNumLeftFormat, m_TradeData.DailyExeMax- m_TradeData.DailyExeNum);
                }
                else
                {
                    m_TradeDesc.text = string.Format(m_DailyDealNumLeftFormat, m_TradeData.DailyExeMax - m_TradeData.DailyExeNum);
                }
            }
            else
            {
                m_TradeDesc.text = string.Empty;
            }
        }

    }
    
    //vip数据有变动,则读取会员等级数据
    private IxvaZo.TradeData OnVipTradeData(IxvaZo.TradeData data)
    {
        // Only targets 10004, 10001 and 72001 are changed. The VIP entry for the player's current
        // level sets their daily trade cap, and for 10004 also the ownership limit; any other data
        // is returned as given.
        if (data.TarId == 10004 || data.TarId == 10001 || data.TarId == 72001)
        {
            IxvaZo.VipLevelInfo.VipEntry vipdata = IxvaZo.VipLevelInfo.Ins.vipLevelMap[IxvaZo.Player.Ins.VipLevel];
            switch (data.TarId)
            {
                case 10004:
                    data.DailyExeMax = vipdata.KeyCount;
                    data.TarCntLimit = vipdata.MaxKey;
                    break;
                case 10001:
                    data.DailyExeMax = vipdata.CoinCount;
                    break;
                case 72001:
                    data.DailyExeMax = vipdata.WipeoutCardCount;
                    break;
            }
        }

        return data;
    }

    private string BillNO
    {
        get
        {
            // Joins the channel, server, product, player, server timestamp and a random number
            // from 1 to 9999 with underscores. Random.Range with ints excludes the upper bound, so
            // 10000 never appears. Each read builds a new number.
            string billNo = IxvaZo.ChannelInfo.Ins.ChannelID + "_" + IxvaZo.Player.Ins.ServerID + "_" + m_TradeData.QsID + "_" + IxvaZo.Player.Ins.PlayerID +"_"+QsTimeUtil.ServerTimeStamp +"_"+ UnityEngine.Random.Range(1, 10000);
            if (RuntimeGlobalVariables.IsDevModeEnable)
            {
                Debuger.Log("BillNO = " + billNo);
            }
            return billNo;
        }
    }

    public void Update()
    {
        if (WaitingForProductList)
        {
            // The timeout is checked before readiness, so a store that becomes ready only after
            // MAX_WAITING_TIME still counts as failed.
            if (QsTimeUtil.ServerTimeStamp - StartWaitingTime > MAX_WAITING_TIME)
            {
                ShowGetProductListFailed();
            }
            else if (IxvaZo.Player.Ins.Session.StoreReady)
            {
                GetProductListSucc();
            }
        }
    }

    /// <summary>
    /// Pays at once when the store is ready. Otherwise it records the start time, requests the list
    /// and shows the waiting block, leaving Update to finish; the retry dialog also calls it.
    /// </summary>
    public void StartGetProductList()
    {
        if (IxvaZo.Player.Ins.Session.StoreReady)
        {
            GetProductListSucc();
        }
        else
        {
            StartWaitingTime = QsTimeUtil.ServerTimeStamp;
            WaitingForProductList = true;
            ChannelSDKManage.Instance.GetProductList();
            StorePage.Ins.PageManager.ShowWaitingBlock();
        }
    }

    /// <summary>
    /// Stops polling but leaves the waiting block as it is.
    /// </summary>
    public void CancelWaitingForProductList()
    {
        WaitingForProductList = false;
    }

    public void ShowGetProductListFailed()
    {
        WaitingForProductList = false;
        StorePage.Ins.PageManager.HideWaitingBlock();
        // Choosing Yes calls StartGetProductList again, which restarts the timer.
        MessageboxManage.Instance.ShowYesNo("Failed to get product list. Try again?", "Yes", "No", new EventDelegate(StartGetProductList), MessageBox.TitleMode.Notice);
    }

    public void GetProductListSucc()
    {
        // The flag is cleared before paying so Update does not call Pay again on the next frame.
        WaitingForProductList = false;
        ChannelSDKManage.Instance.Pay(m_TradeData, BillNO, m_TargetNameAndCnt.text, IxvaZo.Player.Ins.PlayerID.ToString(), IxvaZo.Player.Ins.ServerID);
    }
    public void OnClickBuy()
    {
		if (m_TradeData.SrcId == 10003)//是真实充值
        {
            //请谨慎“允许用户购买物品”这个开关， 更改定义放置的地方。
            if (!RuntimeGlobalVariables.IsRechargeOpen)
            {
                m_StorePage.ShowTips(m_InTradableTips, false);
                return;
            }
            // With a ready store this makes the same Pay call that GetProductListSucc makes.
            if (IxvaZo.Player.Ins.Session.StoreReady)//是否读取本地产品数据
            {
                ChannelSDKManage.Instance.Pay(m_TradeData, BillNO, m_TargetNameAndCnt.text, IxvaZo.Player.Ins.PlayerID.ToString(), IxvaZo.Player.Ins.ServerID);
            }
            else
            {
                StartGetProductList();
            }
        }
        else
        {
            var name = FendaTix.ModelHub.Ins.GetName(m_TradeData.TarId);//名称表
            int targetNum = IxvaZo.Player.Ins.Asset.Count(m_TradeData.TarId);//获取要交易物品
            if (m_TradeData.TarCntLimit != -1 && targetNum >= m_TradeData.TarCntLimit)//是否到上限
            {
                m_StorePage.ShowTips(string.Format(m_TargetNumExceedLimitFormat, name), false);
                return;
            }
            if(m_TradeData.DailyExeMax != -1)//可兑换次数
            { 
                if ( m_TradeData.DailyExeNum >= m_TradeData.DailyExeMax)
                {
                    m_StorePage.ShowTips(string.Format(m_DailyDealNumExceedLimitFormat, name), false);
                    return;
                }
            }
            // The MakeDeal is sent only when both limit checks pass; the store page waits on it
            // and then calls OnDealDone.
            IxvaZo.QsNetOperation tradeDeal = new IxvaZo.TradeData.MakeDeal(m_TradeData);
            tradeDeal.Execute();
            m_StorePage.WaitOperation(tradeDeal, OnDealDone, true);
        }
    }
    void OnAppStorePaySucc(string pid, string receipt)
    {
		// On success a recharge log packet is sent, and the store page is asked to verify the
		// receipt for TarCnt of product QsID.
		HttpLogger.LogPacket log = HttpLogger.CreateRechargeLogPacket (10100, "SUCCESS", m_TradeData.TarCnt, pid);
		HttpLogger.Ins.SendLog (log);	//发送充值日志(购买成功)
        m_StorePage.DoPayCheck(m_TradeData.TarCnt, m_TradeData.QsID, receipt);
    }

    void OnAppStorePayFail(string pid, string receipt)
    {
		HttpLogger.LogPacket log = HttpLogger.CreateRechargeLogPacket (10100, "FAIL", m_TradeData.TarCnt, pid);
		HttpLogger.Ins.SendLog (log);	//发送充值日志(购买失败)
        // On failure the fail tip is shown and the waiting block is forced hidden.
        MessageboxManage.Instance.ShowOK(string.Format(m_DealFailTip, m_TargetNameAndCnt.text), null, MessageBox.TitleMode.Notice);
        m_StorePage.PageManager.m_WaitingBlock.ForceShow(false);
    }

    private void OnDealDone(IxvaZo.IOperation op)
    {
        // On error the common handler receives this method as its callback. On success the sound
        // and tip play, and Refresh redraws the owned counts and limits.
        if (op.Result.HasError)
        {
            m_StorePage.HandleCommonException(op, OnDealDone);
            return;
        }
        SoundManager.PlayOnce(m_BuySucceedSound);
        m_StorePage.ShowTips(string.Format(m_DealSucceedTip, m_TargetNameAndCnt.text), false);
        Refresh();
    }
}
