/*
 * Buys a random endless-mode prop for a trade's currency cost (module 108, ids 16004/46004). The
 * constructor copies the currency id, cost and trade id from the TradeData, CanExecute checks the
 * balance, and only the trade id goes into the request. The server answers with the prop id it
 * picked, kept in _RandomTarget. OnSuccess charges the cost, sets Number to zero on every prop
 * with BagIndex 0 and then adds one of the chosen prop.
 */
using System;
using IxvaZo;
using UnityEngine;
using FendaTix;
using System.Collections.Generic;

namespace IxvaZo
{
    public class OpInfinitePropBuy : QsNetOperation
    {
        private int _CurrencyId;
        private int _Cost;
        private int _tradeID;
        private int _RandomTarget;

        public OpInfinitePropBuy(TradeData trade)
        {
            _CurrencyId = trade.SrcId;
            // SrcCnt is cast to int once here, and that same value is both checked and deducted.
            _Cost = (int)trade.SrcCnt;
            _tradeID = trade.QsID;
            _ModID = 108;
            _ReqID = 16004;
            _RspID = 46004;
        }

        public override bool CanExecute()
        {
            bool baseok = base.CanExecute();
            if (!baseok)
            {
                return false;
            }

            if (!Player.Ins.Asset.Exist(_CurrencyId, _Cost))
            {
                _ErrCode.SetError(ErrorType.ET_COIN_SHORTAGE, _CurrencyId, 1);
                baseok = false;
            }

            return baseok;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqMallPack.ReqRandomProp stReq = (ReqMallPack.ReqRandomProp)base.PrepareRequest();
            stReq.tradingID = _tradeID;
            return stReq;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspMallPack.RspRandomProp stRsp = (RspMallPack.RspRandomProp)pack;
            _RandomTarget = stRsp.propID;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            Player.Ins.Asset.Del(_CurrencyId, _Cost);
            IEndlessPropModel target = ModelHub.Ins.GetModel<IEndlessPropModel>(_RandomTarget);
            // A prop outside bag 0 is only logged; it is still added below.
            if (target.BagIndex != 0)
            {
                Debuger.LogError(string.Format("Server return a prop({0}) that can not be put into the RandomBag", _RandomTarget));
            }

            List<IGameProperty> ps = Player.Ins.Asset.GetObjects(QsType.EndlessProps);

            // only select the props in the RandomBag
            foreach(IGameProperty p in ps)
            {
                // Every object returned for QsType.EndlessProps is treated as an EndlessPropData.
                EndlessPropData epd = p as EndlessPropData;
                if (epd.BagIndex == 0)
                {
                    // Clearing happens before the Add below, so if the chosen prop is already in
                    // bag 0, its old count is discarded first.
                    epd.Number = 0;
                }
            }

            Player.Ins.Asset.Add(_RandomTarget, 1);
        }

        protected override void MockResponse()
        {
            base.MockResponse();

            List<IGameProperty> ps = Player.Ins.Asset.GetObjects(QsType.EndlessProps);
            int validCount = 0;

            // Counts the props in bag 0 to bound the random pick.
            foreach(IGameProperty p in ps)
            {
                EndlessPropData epd = p as EndlessPropData;
                // only select the props in the RandomBag
                if (epd.BagIndex == 0)
                {
                    validCount ++;
                }
            }

            // zero is empty equip
            int idx = UnityEngine.Random.Range(1, validCount);
            // With integer arguments Random.Range excludes its upper bound, so for validCount 4
            // the index is 1, 2 or 3; it indexes the unfiltered list ps.
            _RandomTarget = ps[idx].ProtoID;
        }
    }
}
