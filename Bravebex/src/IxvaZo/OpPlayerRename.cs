/*
 * Renames the player for a configured cost (module 103, ids 11007/41007). CanExecute checks that
 * the rename cost from PlayerOptions is held, the request carries the new name, and the server's
 * retCode is stored. OnSuccess applies the name and deducts the cost only when that code is 0.
 */
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
    public class OpPlayerRename : QsNetOperation
    {
        /// <summary>
        /// Public so callers can tell why a rename that reached OnSuccess left the name unchanged.
        /// </summary>
        public int RetCode;
        private string newName;

        public OpPlayerRename(string n)
        {
            _ModID = 103;
            _ReqID = 11007;
            _RspID = 41007;
            newName = n;
        }

        public override bool CanExecute()
        {
            bool canexecute = base.CanExecute();

            if (!canexecute)
            {
                return canexecute;
            }

            // The error carries the cost's asset id, so the shortage message points at the right
            // currency.
            if (!Player.Ins.Asset.Exist(PlayerOptions.Ins.RenameCostId, PlayerOptions.Ins.RenameCostCnt))
            {
                Result.SetError(ErrorType.ET_COIN_SHORTAGE, PlayerOptions.Ins.RenameCostId, 1);
                return false;
            }
            return canexecute;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqRolePack.ReqRoleRename stReq = (ReqRolePack.ReqRoleRename)base.PrepareRequest();
            stReq.name = newName;
            return stReq;
        }


        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspRolePack.RspRoleRename stRsp = (RspRolePack.RspRoleRename)pack;
            RetCode = stRsp.retCode;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // A nonzero code leaves the name and the balance untouched even though the operation
            // itself succeeded; the deduction is tagged with a reason string.
            if (RetCode == 0)
            {
                Player.Ins.NickName = newName;
                Player.Ins.Asset.Del(PlayerOptions.Ins.RenameCostId, PlayerOptions.Ins.RenameCostCnt, "ChangeName");
            }
        }
    }
}
