/*
 * Describes one shop trade that turns an amount of the SrcId asset into an amount of the TarId
 * asset, where both the price and the yield step up with the number of purchases made today. Table
 * cells are written through Parse, LocalExecuteRes checks the player's holdings before a request
 * goes out, and MakeDeal sends the trade id. On success MakeDeal grants the target, takes the
 * source and then increments DailyExeNum and TotalExeNum. SrcCnt and TarCnt read those counters to
 * pick the tier, so the order of these steps decides which tier is charged and paid out.
 */
using FendaTix;
using UnityEngine;

namespace IxvaZo
{
    public class TradeData : SystemData
    {
        public enum EParseKey
        {
            SrcId,
            SrcCounts,
            TarId,
            TarCounts,
            TarFirstCnt,
            TarCntLimit,
            StoreId,
            Recommended,
            DailyExeMax,
            AppStoreProductID
        }

        public TradeData()
        {
            DataType = QsType.Trade;
        }

        public TradeData(int guid) : base(guid, QsType.Trade) { }

        public int SrcId { get; set; }
        /// <summary>
        /// Prices are floats so a tier can be fractional, but the amount taken in OnSuccess is cast
        /// to int.
        /// </summary>
        public float[] SrcCounts { get; set; }
        public int TarId { get; set; }
        public int[] TarCounts { get; set; }
        public int TarFirstCnt { get; set; }
        public int TarCntLimit { get; set; }
        public int StoreId { get; set; }
        public bool Recommended { get; set; }
        public int DailyExeMax { get; set; }
        public string AppStoreProductID { get; set; }
        /// <summary>
        /// Today's purchase count, used as the tier index by SrcCnt and TarCnt. TradeHub's sync
        /// overwrites it, TradeHub.Reset sets it to 0 and MakeDeal increments it.
        /// </summary>
        public int DailyExeNum { get; set; }
        /// <summary>
        /// Lifetime purchase count; while it is 0 the first-purchase amount TarFirstCnt applies.
        /// </summary>
        public int TotalExeNum { get; set; }

        /// <summary>
        /// Price steps up with today's purchase count and stays at the last entry. Example:
        /// SrcCounts 10:20:50 costs 50 from the third purchase on.
        /// </summary>
        public float SrcCnt
        {
            get { return SrcCounts[Mathf.Min(SrcCounts.Length - 1, DailyExeNum)]; }
        }
        public int TarCnt
        {
            // Uses the same clamp as SrcCnt. Example: TarCounts 100:200 yields 100 when
            // DailyExeNum is 0 and 200 from then on.
            get { return TarCounts[Mathf.Min(TarCounts.Length - 1, DailyExeNum)]; }
        }

        public void Parse(EParseKey p, string text)
        {
            switch (p)
            {
                case EParseKey.SrcId:
                    SrcId = int.Parse(text);
                    break;
                case EParseKey.SrcCounts:
                    SrcCounts = ParseCountsFloat(text);
                    break;
                case EParseKey.TarId:
                    TarId = int.Parse(text);
                    break;
                case EParseKey.TarCounts:
                    TarCounts = ParseCountsInt(text);
                    break;
                case EParseKey.TarFirstCnt:
                    TarFirstCnt = int.Parse(text);
                    break;
                case EParseKey.TarCntLimit:
                    TarCntLimit = int.Parse(text);
                    break;
                case EParseKey.StoreId:
                    StoreId = int.Parse(text);
                    break;
                case EParseKey.Recommended:
                    // Only the value 1 marks a trade recommended; any other number gives false,
                    // and a non-numeric cell throws.
                    Recommended = int.Parse(text) == 1;
                    break;
                case EParseKey.DailyExeMax:
                    DailyExeMax = int.Parse(text);
                    break;
                case EParseKey.AppStoreProductID:
                    AppStoreProductID = text.Trim();
                    break;
            }
        }
        /// <summary>
        /// Counts are separated by colons, one entry for each daily purchase step.
        /// </summary>
        int[] ParseCountsInt(string text)
        {
            // A single number gives a one-entry array, so the amount never changes. An empty piece
            // such as the middle of "10::20" makes int.Parse throw.
            string[] tmp = text.Split(':');
            int[] ret = new int[tmp.Length];
            for (int i = 0; i != tmp.Length; ++i)
            {
                ret[i] = int.Parse(tmp[i]);
            }
            return ret;
        }
        float[] ParseCountsFloat(string text)
        {
            string[] tmp = text.Split(':');
            float[] ret = new float[tmp.Length];
            for (int i = 0; i != tmp.Length; ++i)
            {
                // float.Parse follows the current culture, so the decimal separator accepted
                // depends on the device settings.
                ret[i] = float.Parse(tmp[i]);
            }
            return ret;
        }

        // doing before send
        public QsError LocalExecuteRes()
        {
            var srcCollect = Player.Ins.Asset.GetObject<ICountable>(SrcId);
            var tarCollect = Player.Ins.Asset.GetObject<ICountable>(TarId);

            // The source check comes first, so when both checks fail the error names SrcId. The
            // comparison uses the current tier price.
            if (srcCollect.Number < SrcCnt)
            {
                return new QsError(QsErrCode.RtNotEnoughRes, SrcId, 1);
            }
            else if (tarCollect.Number >= tarCollect.NumberMax)
            {
                return new QsError(QsErrCode.RtFullRes, TarId, 1);
            }
            else
            {
                // A default QsError counts as success, which CanExecute reads through IsAllRight.
                return new QsError();
            }
        }

        // Actually dealing
        public class MakeDeal : QsNetOperation
        {
            TradeData _Trade;
            public MakeDeal(TradeData trade)
            {
                _Trade = trade;
                // These ids tie the request and its response to the mall module's buy messages.
                _ModID = (byte)(byte)EMODID.MALL;
                _ReqID = (ushort)MallPack.eBuyItem;
                _RspID = (ushort)MallPack.eBuyItemRsp;

            }
            public override bool CanExecute()
            {
                var rlt = base.CanExecute();
                if (!rlt) return false;
                // The local result is kept in _ErrCode, so a rejected deal reports whether the
                // source was short or the target was full.
                _ErrCode = _Trade.LocalExecuteRes();
                return _ErrCode.IsAllRight;
            }
            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMallPack.ReqBuyItem)base.PrepareRequest();
                // Only the trade id is sent. The amounts granted and taken are worked out locally
                // from the counters.
                req.tradingID = _Trade.QsID;
                return req;
            }
            protected override void OnSuccess()
            {
                base.OnSuccess();
                // The first purchase ever grants TarFirstCnt instead of the tiered amount; -1
                // turns the bonus off.
                if (_Trade.TarFirstCnt != -1 && _Trade.TotalExeNum == 0)
                {
                    Player.Ins.Asset.Add(_Trade.TarId, _Trade.TarFirstCnt, string.Empty);
                }
                else
                {
                    Player.Ins.Asset.Add(_Trade.TarId, _Trade.TarCnt, string.Empty);
                }
                string szLogMsg = string.Empty;
                // A log message is built only when the source is 10002; every other deal passes an
                // empty message to Del.
                if (_Trade.SrcId == 10002)
                {
                    string fmt = "Buy {0} in the shop";
                    FendaTix.BaseModel model = ModelHub.Ins.GetModel<FendaTix.BaseModel>(_Trade.TarId);
                    if (model != null)
                    {
                        szLogMsg = string.Format(fmt, model.Name);
                    }
                    else
                    {
                        // Falls back to AppStoreProductID when TarId has no model to take a name
                        // from.
                        szLogMsg = string.Format(fmt, _Trade.AppStoreProductID);
                    }
                }
                // The price is read before the counters go up, so it matches the tier that was
                // just bought. Fractional prices are truncated here.
                Player.Ins.Asset.Del(_Trade.SrcId,
                    (int)_Trade.SrcCnt, szLogMsg);
                // The counters must go up last, because TarCnt, SrcCnt and the first-purchase
                // check all depend on them.
                _Trade.DailyExeNum++;
                _Trade.TotalExeNum++;
            }

            protected override void MockResponse()
            {
                base.MockResponse();
                ICountable src = Player.Ins.Asset.GetObject<ICountable>(_Trade.SrcId);
                ICountable tar = Player.Ins.Asset.GetObject<ICountable>(_Trade.TarId);
                // The simulated server count changes only when 10004 is the source or the target.
                // If it is both, only the source branch runs. The target branch adds TarCnt and
                // does not apply the first-purchase amount.
                if (_Trade.SrcId == 10004)
                {
                    DataSim.MockServer.Ins.SetServerKeyNumTrick(src.Number - (int)_Trade.SrcCnt);
                }
                else if (_Trade.TarId == 10004)
                {
                    DataSim.MockServer.Ins.SetServerKeyNumTrick(tar.Number + _Trade.TarCnt);
                }
            }

        }

    }

}
