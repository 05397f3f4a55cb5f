/*
 * Upgrades one equipment instance by consuming a set of source items and a coin cost, as a network
 * operation with module 107 and request/response ids 15004/45004. CanExecute checks the balance of
 * asset 10001 and that each singleton source has a parameter of 1, and PrepareRequest copies the
 * target and sources into the request. On response, CalcLocalFinalValue predicts the resulting
 * level and exp locally, any mismatch with the server is logged, and the server's values replace
 * the prediction. OnSuccess then writes those values onto the target, removes the sources and the
 * cost, and bumps daily statistics, while MockResponse fills the result from the local prediction
 * alone.
 */
using UnityEngine;
using IxvaZo;
using FendaTix;

namespace IxvaZo
{
    public class OpEquipUpgrade : QsNetOperation
    {
        private int TargetModelId;
        private int TargetInsId;
        /// <summary>
        /// Parallel to SourceParam: every loop indexes SourceParam by SourceModelId positions, so
        /// SourceParam must be at least as long.
        /// </summary>
        private int[] SourceModelId;
        /// <summary>
        /// For singleton source models this must be 1, as checked in CanExecute; for other models
        /// it is passed as the second argument of GetObject and Del, the way an instance id is for
        /// the target.
        /// </summary>
        private int[] SourceParam;
        /// <summary>
        /// Amount of asset 10001 that is checked in CanExecute and deducted in OnSuccess; it is not
        /// sent in the request.
        /// </summary>
        private int CoinCost;

        /// <summary>
        /// Kept one below the server's level value: ProcessResponse compares it with tarEquip.level
        /// - 1 and stores that.
        /// </summary>
        private int FinalLevel;
        private int FinalExp;

        public OpEquipUpgrade(int tarModelId, int tarInsId, int[] srcModelId, int[] srcParam, int cost)
        {
            _ModID = 107;
            _ReqID = 15004;
            _RspID = 45004;

            TargetModelId = tarModelId;
            TargetInsId = tarInsId;
            SourceModelId = srcModelId;
            SourceParam = srcParam;
            CoinCost = cost;
        }

        public override bool CanExecute()
        {
            bool canexecute = base.CanExecute();

            if (!canexecute)
            {
                return canexecute;
            }

            // Fails early when the balance of asset 10001 is below CoinCost, recording a coin
            // shortage error with that id.
            if (!Player.Ins.Asset.Exist(10001, CoinCost))
            {
                _ErrCode.SetError(ErrorType.ET_COIN_SHORTAGE, 10001, 1);
                return false;
            }

            // CalcLocalFinalValue looks up a singleton source by model id alone, so a parameter
            // other than 1 would make the request and the local prediction disagree; this is
            // reported as a logic error.
            for (int i = 0; i < SourceModelId.Length; i++)
            {
                IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(SourceModelId[i]);
                if (model.Singleton && SourceParam[i] != 1)
                {
                    // not suppose to happen
                    DataUtilities.LogError("Equip countable souce should be one");
                    _ErrCode.SetError(ErrorType.ET_LOGIC_ERROR);
                    return false;
                }
            }

            return _ErrCode.IsAllRight;
        }

        protected override ReqPack PrepareRequest()
        {
            // The cast relies on the base returning a ReqEquipUpgrade for the ids set in the
            // constructor.
            ReqPropPack.ReqEquipUpgrade stReq = (ReqPropPack.ReqEquipUpgrade)base.PrepareRequest();
            stReq.TargetModelId = TargetModelId;
            stReq.TargetInsId = TargetInsId;
            stReq.SourceModelId = SourceModelId;
            stReq.SourceParam = SourceParam;

            return stReq;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);

            RspPropPack.RspEquipUpgrade stRsp = (RspPropPack.RspEquipUpgrade)pack;

            // The response's guid is compared with the model id; a mismatch is only logged and
            // processing continues.
            if (stRsp.tarEquip.guid != TargetModelId || stRsp.tarEquip.insId != TargetInsId)
            {
                DataUtilities.LogError("Equip Upgrade logic error");
            }

            // The prediction runs before the server values overwrite FinalLevel and FinalExp, so
            // here it serves only to detect disagreement.
            CalcLocalFinalValue();

            if (FinalLevel != stRsp.tarEquip.level - 1)
            {
                // Adds one to the local level so both numbers are printed on the server's scale.
                DataUtilities.LogWarning(string.Format("Local/Remote equip level mismatch, local: {0}, remote {1}", FinalLevel + 1, stRsp.tarEquip.level));
            }

            if (FinalExp != stRsp.tarEquip.exp)
            {
                DataUtilities.LogWarning(string.Format("Local/Remote equip exp mismatch, local: {0}, remote {1}", FinalExp, stRsp.tarEquip.exp));
            }

            // The server's values win, so OnSuccess applies what the server reported rather than
            // the local prediction.
            FinalLevel = stRsp.tarEquip.level - 1;
            FinalExp = stRsp.tarEquip.exp;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            EquipData e = Player.Ins.Asset.GetObject<EquipData>(TargetModelId, TargetInsId);
            e.Level = FinalLevel;
            e.Exp = FinalExp;

            for (int i = 0; i < SourceModelId.Length; i++)
            {
                // Each source is removed with the same parameter that was sent, which for
                // singletons is a count of 1.
                Player.Ins.Asset.Del(SourceModelId[i], SourceParam[i]);
            }

            Player.Ins.Asset.Del(10001, CoinCost);
            ++Statistics.Ins.NumEquipLvUpTdy;
            TaskHub.Ins.CheckDailyTaskCompleted();
        }

        /// <summary>
        /// Simulates the upgrade on the live EquipData, then restores it. Example: current exp 30
        /// plus sources worth 100 gives 130; with a cost of 60 at each level this is two level-ups
        /// with 10 left, so FinalExp is 10 and FinalLevel is the old level plus 2.
        /// </summary>
        private void CalcLocalFinalValue()
        {
            int origExp = 0;
            for (int i = 0; i < SourceModelId.Length; i++)
            {
                IBaseModel model = ModelHub.Ins.GetModel<IBaseModel>(SourceModelId[i]);
                if (model.Singleton)
                {
                    IRecyclable r = Player.Ins.Asset.GetObject<IRecyclable>(SourceModelId[i]);
                    origExp += r.RecycleExp;
                }
                else
                {
                    IRecyclable r = Player.Ins.Asset.GetObject<IRecyclable>(SourceModelId[i], SourceParam[i]);
                    origExp += r.RecycleExp;
                }
            }

            EquipData ed = Player.Ins.Asset.GetObject<EquipData>(TargetModelId, TargetInsId);

            int oldExp = ed.Exp;
            int oldLevel = ed.Level;

            origExp += ed.Exp;
            // LvUpExpCost is read again after each level-up, so it can differ from level to level;
            // the loop also stops at max level however much exp remains.
            while (!ed.IsMaxLevel && origExp >= ed.LvUpExpCost)
            {
                origExp -= ed.LvUpExpCost;
                ++ed.Level;
            }
            // At max level any leftover exp is discarded and FinalExp becomes zero.
            if (!ed.IsMaxLevel)
            {
                FinalExp = origExp;
            }
            else
            {
                FinalExp = 0;
            }
            FinalLevel = ed.Level;

            // Restores the originals because the loop changed ed.Level to read the per-level
            // costs; the equipment stays unchanged until OnSuccess.
            ed.Exp = oldExp;
            ed.Level = oldLevel;
        }

        protected override void MockResponse()
        {
            base.MockResponse();

            CalcLocalFinalValue();
        }
    }
}
