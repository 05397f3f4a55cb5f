/*
 * Combines material items into one target equipment model. CanExecute takes its verdict from the
 * asset store's prediction for that target, and the request carries only the target model id. The
 * instance id from the reply is kept. On success, every composition source listed by the target
 * model is deducted before the new item is added.
 */
using LitJson;
using FendaTix;

namespace IxvaZo
{
    /// <summary>
    /// 装备合成网络请求
    /// </summary>
    public class OpEquipCombine : QsNetOperation
    {
        private int TargetModelId;
        private int TargetInsId;
        /// <summary>
        /// 装备合成
        /// </summary>
        /// <param name="tarModelId">目标装备模型ID</param>
        public OpEquipCombine(int tarModelId)
        {
            _ModID = 107;
            _ReqID = 15006;
            _RspID = 45006;
            TargetModelId = tarModelId;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return allow;
            }
            // _ErrCode is replaced, not merged, so the prediction's result becomes the operation's
            // error state.
            _ErrCode = Player.Ins.Asset.PredictCombinationRes(TargetModelId);
            return _ErrCode.IsAllRight;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqPropPack.ReqEquipFragComb reqPak = (ReqPropPack.ReqEquipFragComb)base.PrepareRequest();
            reqPak.TargetModelId = TargetModelId;
            return reqPak;
        }
        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspPropPack.RspEquipFragComb rspPak = (RspPropPack.RspEquipFragComb)pack;
            // A mismatch between the returned Guid and the requested model is only logged;
            // processing continues with the returned instance id.
            if (rspPak.Guid != TargetModelId)
            {
                DataUtilities.LogError("Equip Upgrade logic error");
            }
            TargetInsId = rspPak.InsId;
        }
        protected override void OnSuccess()
        {
            base.OnSuccess();
            ICompTargetModel tarModel = ModelHub.Ins.GetModel<ICompTargetModel>(TargetModelId);
            foreach (CompSource source in tarModel.CompSources)
            {
                // The sources come from the model hub, not from the reply, so local deductions
                // follow the client's own configuration.
                Player.Ins.Asset.Del(source.SrcProtoID, source.SrcCount, string.Empty);
            }
            Player.Ins.Asset.Add(TargetModelId, TargetInsId,string.Empty);
            
            //check if tasks have been achieved.
            TaskHub.Ins.CheckDailyTaskCompleted();
        }
        protected override void MockResponse()
        {
            TargetInsId = DataSim.MockServer.Ins.GetUniqueInsId();
        }

    }

}
