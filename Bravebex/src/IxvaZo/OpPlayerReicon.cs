/*
 * Changes the player's portrait to a chosen icon index (module 103, ids 11008/41008): the index is
 * sent and, on success, copied into Player.Ins.PortraitId.
 */
using System;
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
    public class OpPlayerReicon : QsNetOperation
    {
        public int Index;

        public OpPlayerReicon(int n)
        {
            _ModID = 103;
            _ReqID = 11008;
            _RspID = 41008;

            Index = n;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqRolePack.ReqRoleReicon stReq = (ReqRolePack.ReqRoleReicon)base.PrepareRequest();
            stReq.iconIndex = Index;
            return stReq;
        }

        /// <summary>
        /// Adds nothing to the base handling; no response field is read.
        /// </summary>
        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            Player.Ins.PortraitId = Index;
        }   
    }
}
