/*
 * Mall response packets for buying, lotteries, trades, first-pay and VIP gifts, exchange codes and
 * activities; most reward results are returned as ids and values arrays.
 */
using UnityEngine;

public class RspMallPack
{
    public class RspBuyItem : RspPack
    {
    }

    public class RspLotteryInfo : RspPack
    {
        public int numLeftTdy;
        public int numChances;
        public int time;
    }

    public class ConvertItemInfo
    {
        public int id;
        public int value;
        public int converID;
        public int converVal;
    }

    /// <summary>
    /// Inherits numLeftTdy, numChances and time from RspLotteryInfo, so a draw result also carries
    /// the updated lottery state.
    /// </summary>
    public class RspLotteryItem : RspLotteryInfo
    {
        /// <summary>
        /// Each entry pairs an item id and value with a converted id and value.
        /// </summary>
        public ConvertItemInfo[] convertItems;

        public int[] ids;
        public int[] values;
        public bool isFree;
    }

    public class RspRandomProp : RspPack
    {
        public int propID;
    }

    public class TradeInfo
    {
        public int Id;
        public int DailyExeNum;
        public int TotalExeNum;
    }

    public class RspSyncData : RspPack
    {
        public TradeInfo[] Trades;
    }

    public class RspGetFirstPay : RspPack
    {
        /// <summary>
        /// A byte, unlike the int fields around it.
        /// </summary>
        public byte firstPay;
        public int[] ids;
        public int[] values;
    }

    public class RspGetVipGift : RspPack
    {
        public int vip;
        public int[] ids;
        public int[] values;
    }

    public class RspAppStorePay : RspPack
    {
        
    }

    public class RspExchangeCode : RspPack
    {
        /// <summary>
        /// ret is a plain int code that sits alongside the inherited state byte.
        /// </summary>
        public int ret;
        public int[] ids;
        public int[] values;
    }

    public class AcitvityProgressInfo
    {
        public int Id;
        public int Current;
        public int Total;
    }

    public class RspActivityProgress : RspPack
    {
        public AcitvityProgressInfo[] progress;
    }

    public class RspActivityClaim : RspPack
    {
        public int ret;
        public int[] ids;
        public int[] values;
    }
}
