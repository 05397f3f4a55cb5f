/*
 * Mall request packets: each constructor calls SetPacketID with the Mall group and its own
 * eMallEvent code, and the public fields carry that action's arguments, to be set after
 * construction.
 */
using UnityEngine;

public class ReqMallPack
{
    public class ReqBuyItem : ReqPack
    {
        /// <summary>
        /// The constructor resets this to 0, so the caller must assign the trading entry to buy.
        /// </summary>
        public int tradingID;

        public ReqBuyItem()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqBuyItem);
            tradingID = 0;
        }
    }

    public class ReqLotteryInfo : ReqPack
    {
        /// <summary>
        /// The constructor resets this to 0; the same byte field is used again in ReqLotteryItem.
        /// </summary>
        public byte lotteryType;

        public ReqLotteryInfo()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqLotteryInfo);
            lotteryType = 0;
        }
    }

    public class ReqLotteryItem : ReqPack
    {
        public byte lotteryType;

        public ReqLotteryItem()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqLotteryItem);
            lotteryType = 0;
        }
    }

    public class ReqRandomProp : ReqPack
    {
        public int tradingID;

        /// <summary>
        /// Unlike ReqBuyItem, this constructor leaves tradingID at the int default of 0.
        /// </summary>
        public ReqRandomProp()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqRandomProp);
        }
    }

    public class ReqSyncData : ReqPack
    {
        public ReqSyncData()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqSyncData);
        }
    }

    public class ReqGetFirstPay : ReqPack
    {
        public ReqGetFirstPay()
        {
            // Has no fields, so the eReqNoticeFirstPay code is all the request sends beyond the
            // inherited ReqPack fields.
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqNoticeFirstPay);
        }
    }

    public class ReqGetVipGift : ReqPack
    {
        public int vip;
        public ReqGetVipGift()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqVipGift);
        }
    }
    public class ReqAppStorePay : ReqPack
    {
        public int tradeID;
        /// <summary>
        /// Null until assigned, unlike deviceID in ReqPack, which defaults to empty.
        /// </summary>
        public string receipt;
        public ReqAppStorePay()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqAppStorePay);
        }
    }

    public class ReqExchangeCode : ReqPack
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string code;
        public ReqExchangeCode()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqExchangeCode);
        }
    }

    public class ReqActivityProgress : ReqPack
    {
        public ReqActivityProgress()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqActivityProgress);
        }
    }

    public class ReqActivityClaim : ReqPack
    {
        public int activityID;
        public ReqActivityClaim()
        {
            SetPacketID(eNetEvent.Mall, (int)eMallEvent.eReqActivityClaim);
        }
    }
}
