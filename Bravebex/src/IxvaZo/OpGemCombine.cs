/*
 * Combines gems into a target gem id (module 109, ids 17001/47001). CanExecute lets the asset
 * store's prediction for that combination decide the result, and on success every composition
 * source's count is removed and one unit of the target is added.
 */
using IxvaZo;
using FendaTix;

namespace IxvaZo
{
    public class OpGemCombine : QsNetOperation
    {
        private int targetId;
        
        public OpGemCombine(int tarid)
        {
            targetId = tarid;
            _ModID = 109;
            _ReqID = 17001;
            _RspID = 47001;
        }

        public override bool CanExecute()
        {
            bool canexecute = base.CanExecute();

            if (!canexecute)
            {
                return false;
            }

            // Assigning replaces the whole error object, so once the base check has passed the
            // prediction alone decides whether the request is sent.
            _ErrCode = Player.Ins.Asset.PredictCombinationRes(targetId);

            return _ErrCode.IsAllRight;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqGemPack.ReqGemUpgrade stReq = (ReqGemPack.ReqGemUpgrade)base.PrepareRequest();
            stReq.gemID = targetId;
            return stReq;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            ICompTargetModel srcModel = FendaTix.ModelHub.Ins.GetModel<ICompTargetModel>(targetId);
            // The recipe is read again from the model at success time, so the amounts removed come
            // from the recipe, not from the server.
            foreach (CompSource s in srcModel.CompSources)
            {
                Player.Ins.Asset.Del(s.SrcProtoID, s.SrcCount);
            }

            Player.Ins.Asset.Add(targetId, 1);

            TaskHub.Ins.CheckDailyTaskCompleted();
        }

    }
}
