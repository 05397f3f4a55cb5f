/*
 * Sells one item instance (module 107, ids 15005/45005). On success the item's SellPrice is
 * credited to asset 10001 and the instance is removed; both amounts are computed locally, and no
 * response field is read.
 */
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
    public class OpPropSell : QsNetOperation
    {
        private int TargetModelId;
        private int TargetInsId;

        public OpPropSell(int protoId, int insId)
        {
            _ModID = 107;
            _ReqID = 15005;
            _RspID = 45005;

            TargetModelId = protoId;
            TargetInsId = insId;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqPropPack.ReqPropSell stReq = (ReqPropPack.ReqPropSell)base.PrepareRequest();
            stReq.TargetModelId = TargetModelId;
            stReq.TargetInsId = TargetInsId;

            return stReq;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // The price is read before Del, while the instance can still be looked up in the asset
            // store.
            ISellable toSell = Player.Ins.Asset.GetObject<ISellable>(TargetModelId, TargetInsId);
            Player.Ins.Asset.Add(10001, toSell.SellPrice);
            Player.Ins.Asset.Del(TargetModelId, TargetInsId);
        }
    }
}
