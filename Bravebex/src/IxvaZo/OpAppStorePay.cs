/*
 * Sends an App Store purchase's trade id and receipt to the server. Once the operation succeeds,
 * it raises that trade's daily and total execution counters by one each. No response fields are
 * read; success alone triggers the local bookkeeping.
 */
using LitJson;
using FendaTix;

namespace IxvaZo
{
    /// <summary>
    /// Operate the IOS(Without the client authentication)
    /// </summary> 
    public class OpAppStorePay : QsNetOperation
    {
        int tradeid;
        string receipt;
        //Transfer to server session for verification
        public OpAppStorePay(int _tid, string _receipt)
        {
            _ModID = 108;
            _ReqID = 16008;
            _RspID = 46008;
            tradeid = _tid;
            receipt = _receipt;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqMallPack.ReqAppStorePay reqPak = (ReqMallPack.ReqAppStorePay)base.PrepareRequest();
            reqPak.tradeID = tradeid;
            reqPak.receipt = receipt;
            return reqPak;
        }
        protected override void OnSuccess()
        {
            base.OnSuccess();
            // GetById's result is dereferenced directly, so the trade id must be one TradeHub
            // already holds.
            TradeData tradeData = TradeHub.Ins.GetById(tradeid);
            tradeData.DailyExeNum++;
            tradeData.TotalExeNum++;
        }

    }

}
