/*
 * Holds one lottery's settings and its free-ticket state, and the two server calls that read and
 * change that state. The settings are the currency, cost and backend id for single and ten-time
 * draws, the key interval and free tickets per day; they are filled by Parse from text. The
 * runtime fields are the free-ticket counts and an absolute timestamp for the next free key.
 * RequireFreeTicket refreshes the ticket counts and that timestamp. LotteryDraw picks a free or
 * paid draw, turns the response into a reward list, then takes the cost and grants rewards on
 * success. Both calls store the server's relative interval through UpdateLocalKeyTimer.
 */
using System;
using UnityEngine;

namespace IxvaZo
{
    public class LotteryData : SystemData
    {
        /// <summary>
        /// Only the type tag and the runtime counters are set here; the settings stay 0 until Parse
        /// is called for each key.
        /// </summary>
        public LotteryData()
        {
            DataType = QsType.Lottery;
            Reset();
        }

        /// <summary>
        /// Each key picks one lottery-only int property; shared fields such as QsID are parsed
        /// through the SystemData.EParseKey overload, as LotteryHub does.
        /// </summary>
        public enum EParseKey
        {
            OnceCurrency,
            OnceCost,
            OnceBackendId,
            TenCurrency,
            TenCost,
            TenBackendId,
            KeyGenInterval,
            FreeTicketPerDay,
        }

        /// <summary>
        /// Once uses the Once* settings and may use a free ticket; TenTimes uses the Ten* settings
        /// and never uses a free ticket.
        /// </summary>
        public enum LotteryMethod
        {
            Once,
            TenTimes,
        }

        public int OnceCurrency { get; set; } 
        public int OnceCost { get; set; } 
        public int OnceBackendId { get; set; } 
        public int TenCurrency { get; set; } 
        public int TenCost { get; set; } 
        public int TenBackendId { get; set; } 
        public int KeyGenInterval { get; set; }
        public int FreeTicketPerDay { get; set; }

        /// <summary>
        /// Absolute server timestamp after which a free key may be asked for; Int32.MaxValue means
        /// no key is due, and GetNextKeyTimeInSeconds turns it into a countdown.
        /// </summary>
        public int NextKeyTime { get; set; }
        /// <summary>
        /// Free tickets the player holds now, and how many the server says can still be generated
        /// today; both are copied from responses, not counted locally.
        /// </summary>
        public int FreeTicketCnt { get; set; }
        public int FreeTicketToGenTdy { get; set; }

        /// <summary>
        /// Int32.Parse throws on empty, non-numeric or out-of-range text, so one bad cell stops
        /// loading; an unlisted key changes nothing.
        /// </summary>
        public void Parse(EParseKey p, string text)
        {
            switch (p)
            {
                case EParseKey.OnceCurrency:
                    OnceCurrency = Int32.Parse(text);
                    break;
                case EParseKey.OnceCost:
                    OnceCost = Int32.Parse(text);
                    break;
                case EParseKey.OnceBackendId:
                    OnceBackendId = Int32.Parse(text);
                    break;
                case EParseKey.TenCurrency:
                    TenCurrency = Int32.Parse(text);
                    break;
                case EParseKey.TenCost:
                    TenCost = Int32.Parse(text);
                    break;
                case EParseKey.TenBackendId:
                    TenBackendId = Int32.Parse(text);
                    break;
                case EParseKey.KeyGenInterval:
                    KeyGenInterval = Int32.Parse(text);
                    break;
                case EParseKey.FreeTicketPerDay:
                    FreeTicketPerDay = Int32.Parse(text);
                    break;
            }
        }

        /// <summary>
        /// Clears only runtime state and leaves parsed settings alone; LotteryHub.Reset calls this
        /// for every lottery.
        /// </summary>
        public void Reset()
        {
            NextKeyTime = 0;
            FreeTicketCnt = 0;
            FreeTicketToGenTdy = 0;
        }

        public int GetNextKeyTimeInSeconds()
        {
            // Clamped at zero: with NextKeyTime 1000 and server time 940 this gives 60, and at
            // 1010 it gives 0 rather than -10.
            return Mathf.Max(0, NextKeyTime - QsTimeUtil.ServerTimeStamp);
        }

        /// <summary>
        /// Turns the server's interval, in seconds from now, into the absolute NextKeyTime that
        /// CanExecute and the countdown read.
        /// </summary>
        void UpdateLocalKeyTimer(int nextKeyInterval)
        {
            if (nextKeyInterval == Int32.MaxValue)
            {
                // The sentinel is stored as is, because adding it to the current time would
                // overflow an int.
                NextKeyTime = Int32.MaxValue;
            }
            else if (nextKeyInterval <= 0)
            {
                // To avoid spam, still waiting for some time before trying again
                NextKeyTime = QsTimeUtil.ServerTimeStamp + 5;
            }
            else
            {
                // Example: server time 1000 and interval 300 give NextKeyTime 1300.
                NextKeyTime = QsTimeUtil.ServerTimeStamp + nextKeyInterval;
            }
        }

        /// <summary>
        /// Asks the server for the current free-ticket state; it is marked idempotent, and
        /// CanExecute refuses it while the local cooldown runs.
        /// </summary>
        public class RequireFreeTicket : QsNetOperation
        {
            LotteryData _Lot;

            public RequireFreeTicket(LotteryData lot)
            {
                _Lot = lot;
                _ModID = 108;
                _ReqID = 16002;
                _RspID = 46002;
                _Idempotent = true;
            }

            public override bool CanExecute()
            {
                var b = base.CanExecute();
                if (b == false)
                {
                    return b;
                }

                // Blocked while server time is below NextKeyTime, so the MaxValue sentinel blocks
                // it until Reset or a later response changes the timer.
                if (QsTimeUtil.ServerTimeStamp < _Lot.NextKeyTime)
                {
                    Result.SetError(ECode.NO_QUALIFICATION, _Lot.QsID, (int)EReason.NOT_IN_COOL_DOWM);
                    b = false;
                }

                return b;
            }

            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMallPack.ReqLotteryInfo)base.PrepareRequest();
                // The cast to byte keeps only the low 8 bits, so backend ids must fit in 0–255.
                req.lotteryType = (byte)_Lot.OnceBackendId;
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                var rsp = (RspMallPack.RspLotteryInfo)pack;
                // Server counters replace local ones outright, and rsp.time is relative, so it
                // goes through UpdateLocalKeyTimer.
                _Lot.FreeTicketToGenTdy = rsp.numLeftTdy;
                _Lot.FreeTicketCnt = rsp.numChances;
                _Lot.UpdateLocalKeyTimer(rsp.time);
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
            }

            protected override void MockResponse()
            {
                // Mock state is indexed by this lottery's QsID; the same three fields are filled
                // as in ProcessResponse.
                var tkt = DataSim.MockLotteryServer.Ins.Lotteries[_Lot.QsID].FreeTicket;
                _Lot.FreeTicketToGenTdy = tkt.NumLeftToday;
                _Lot.FreeTicketCnt = tkt.Count;
                _Lot.UpdateLocalKeyTimer(tkt.NextKeyGenInterval);
            }
        }

        /// <summary>
        /// One draw request, single or ten-time. CanExecute must run first because it decides
        /// whether a single draw is free, and OnSuccess needs the rewards built by ProcessResponse
        /// or MockResponse.
        /// </summary>
        public class LotteryDraw : QsNetOperation
        {
            /// <summary>
            /// TargetId and Param are the drawn item and its amount; OverrideId and OverrideParam
            /// are what it was converted into, with -1 meaning no conversion.
            /// </summary>
            public class LotteryRes
            {
                public int TargetId;
                public int Param;
                public int OverrideId = -1;
                public int OverrideParam = -1;
            }

            LotteryData _Lot;
            LotteryData.LotteryMethod _Method;

            LotteryData.LotteryDraw.LotteryRes[] _Rewards = null;
            public LotteryData.LotteryDraw.LotteryRes[] Rewards { get { return _Rewards; } }

            /// <summary>
            /// Set in CanExecute, then compared with the server's flag in ProcessResponse and used
            /// in OnSuccess to skip taking the cost.
            /// </summary>
            bool _IsFreeDraw = false;

            public LotteryDraw(LotteryData lot, LotteryData.LotteryMethod method)
            {
                _Lot = lot;
                _Method = method;
                _ModID = 108;
                _ReqID = 16003;
                _RspID = 46003;
            }

            public override bool CanExecute()
            {
                var b = base.CanExecute();
                if (b == false)
                {
                    return b;
                }

                // A held free ticket wins over currency: the cost is not checked and nothing is
                // charged later.
                if (_Method == LotteryData.LotteryMethod.Once)
                {
                    //always check free first
                    if (_Lot.FreeTicketCnt > 0)
                    {
                        _IsFreeDraw = true;
                        return true;
                    }

                    _IsFreeDraw = false;
                    // A shortfall is written to _ErrCode, and the method returns
                    // _ErrCode.IsAllRight, so any error set here fails the draw.
                    if (!Player.Ins.Asset.Exist(_Lot.OnceCurrency, _Lot.OnceCost))
                    {
                        _ErrCode.SetError(ECode.NOT_ENOUGH, _Lot.OnceCurrency, (int)EReason.NO_ENOUGH_CHEST);
                    }
                }
                else if (_Method == LotteryData.LotteryMethod.TenTimes)
                {
                    if (!Player.Ins.Asset.Exist(_Lot.TenCurrency, _Lot.TenCost))
                    {
                        _ErrCode.SetError(ECode.NOT_ENOUGH, _Lot.TenCurrency, (int)EReason.NO_ENOUGH_CHEST);
                    }
                }

                return _ErrCode.IsAllRight;
            }

            protected override ReqPack PrepareRequest()
            {
                var req = (ReqMallPack.ReqLotteryItem)base.PrepareRequest();
                // An unknown method leaves lotteryType as the base request set it.
                switch (_Method)
                {
                    case LotteryData.LotteryMethod.Once:
                        req.lotteryType = (byte)_Lot.OnceBackendId;
                        break;
                    case LotteryData.LotteryMethod.TenTimes:
                        req.lotteryType = (byte)_Lot.TenBackendId;
                        break;
                    default:
                        break;
                }
                return req;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                var rsp = (RspMallPack.RspLotteryItem)pack;

                // Plain items come first and converted items after them. Example: 8 ids and 2
                // convertItems give 10 entries, with the converted ones at 8 and 9. values is read
                // at the same index as ids, so it must be at least as long.
                _Rewards = new LotteryData.LotteryDraw.LotteryRes[rsp.ids.Length + rsp.convertItems.Length];
                for (int i = 0; i < rsp.ids.Length; i++)
                {
                    _Rewards[i] = new LotteryData.LotteryDraw.LotteryRes();
                    _Rewards[i].TargetId = rsp.ids[i];
                    _Rewards[i].Param = rsp.values[i];
                    _Rewards[i].OverrideId = -1;
                    _Rewards[i].OverrideParam = -1;
                }

                for (int i = 0; i < rsp.convertItems.Length; i++)
                {
                    var j = rsp.ids.Length + i;
                    _Rewards[j] = new LotteryData.LotteryDraw.LotteryRes();
                    _Rewards[j].TargetId = rsp.convertItems[i].id;
                    _Rewards[j].Param = rsp.convertItems[i].value;
                    _Rewards[j].OverrideId = rsp.convertItems[i].converID;
                    _Rewards[j].OverrideParam = rsp.convertItems[i].converVal;
                }

                // Ticket counts and the key timer are refreshed only for single draws; a ten-time
                // response leaves them unchanged.
                if (_Method == LotteryData.LotteryMethod.Once)
                {
                    _Lot.FreeTicketToGenTdy = rsp.numLeftTdy;
                    _Lot.FreeTicketCnt = rsp.numChances;

                    // A mismatch is only logged; the local _IsFreeDraw still decides in OnSuccess
                    // whether the cost is taken.
                    if (rsp.isFree != _IsFreeDraw)
                    {
                        Debuger.LogError("Lottery Tickets Local/Remote data inconsistency");
                    }

                    if (_Method == LotteryData.LotteryMethod.Once)
                    {
                        _Lot.UpdateLocalKeyTimer(rsp.time);
                    }
                }
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
                if (_Method == LotteryData.LotteryMethod.Once)
                {
                    if (!_IsFreeDraw)
                    {
                        const string consumeDesc = "Draw chest once in the shop";
                        // A description is passed only when the currency is the chest key item;
                        // any other currency gets an empty string.
                        string desc = (_Lot.OnceCurrency == (int)ItemId.Asset_Chest_Key) ? consumeDesc : string.Empty;
                        Player.Ins.Asset.Del(_Lot.OnceCurrency, _Lot.OnceCost, desc);
                    }
                }
                else
                {
                    const string consumeDesc = "Draw chest ten times in the shop";
                    string desc = (_Lot.TenCurrency == (int)ItemId.Asset_Chest_Key) ? consumeDesc : string.Empty;
                    Player.Ins.Asset.Del(_Lot.TenCurrency, _Lot.TenCost, desc);
                }

                // A converted reward grants the override item in place of the drawn one, but the
                // broadcast still names the originally drawn TargetId.
                foreach (var d in _Rewards)
                {
                    if (d.OverrideId != -1)
                    {
                        Player.Ins.Asset.Add(d.OverrideId, d.OverrideParam);
                    }
                    else
                    {
                        Player.Ins.Asset.Add(d.TargetId, d.Param);
                    }

                    BroadcastHub.Ins.AddFakeMessage(_Lot.QsID, d.TargetId);
                }

                // Daily counts go up by draws, 1 or 10, whether the draw was free or paid.
                if (_Method == LotteryData.LotteryMethod.Once)
                {
                    Statistics.Ins.NumLotteriesTdy++;
                }
                else if (_Method == LotteryData.LotteryMethod.TenTimes)
                {
                    Statistics.Ins.NumLotteriesTdy += 10;
                }

                TaskHub.Ins.CheckDailyTaskCompleted();
            }

            /// <summary>
            /// Mock draw: 1 or 10 items, plus one bonus on a ten-time draw for the lottery whose
            /// QsID equals the legend chest key item id. Unlike ProcessResponse, it refreshes
            /// ticket state for both methods.
            /// </summary>
            protected override void MockResponse()
            {
                base.MockResponse();

                var method = _Lot.QsID;
                var cnt = (_Method == LotteryData.LotteryMethod.Once) ? 1 : 10;
                int bonus = (_Method == LotteryData.LotteryMethod.TenTimes && _Lot.QsID == (int)ItemId.Asset_Legend_Chest_Key) ? 1 : 0;
                var isFreeFlag = false;
                var aloots = DataSim.MockLotteryServer.Ins.Lotteries[method].Draw(cnt, bonus, out isFreeFlag);
                _Rewards = new LotteryData.LotteryDraw.LotteryRes[aloots.Count];
                for (int i = 0; i < aloots.Count; i++)
                {
                    _Rewards[i] = new LotteryData.LotteryDraw.LotteryRes();
                    _Rewards[i].TargetId = aloots[i].Id;
                    _Rewards[i].Param = aloots[i].Cnt;
                    _Rewards[i].OverrideId = aloots[i].OverrideId;
                    _Rewards[i].OverrideParam = aloots[i].OverrideCnt;
                }

                var tkt = DataSim.MockLotteryServer.Ins.Lotteries[_Lot.QsID].FreeTicket;
                _Lot.FreeTicketToGenTdy = tkt.NumLeftToday;
                _Lot.FreeTicketCnt = tkt.Count;
                _Lot.UpdateLocalKeyTimer(tkt.NextKeyGenInterval);
            }
        }
    }
}
