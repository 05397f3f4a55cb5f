/*
 * Runs one request and reply for a generated role name. The constructor sets the module and
 * message ids. The request is the pack built by the base class, cast to the name type. Name is
 * then filled either from the server reply or, when mocked, from the local name table.
 */
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
    /// <summary>
    /// Asks the server for a generated name; only Name is set, and nothing is applied to the
    /// player.
    /// </summary>
    public class OpPlayerGenName : QsNetOperation
    {
        public string Name;
    
        public OpPlayerGenName()
        {
            _ModID = 103;
            _ReqID = 11009;
            _RspID = 41009;
        }

        protected override ReqPack PrepareRequest()
        {
            // The cast throws InvalidCastException if the base builds another pack type. No
            // request fields are set here.
            ReqRolePack.ReqRoleGenName stReq = (ReqRolePack.ReqRoleGenName)base.PrepareRequest();
            return stReq;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            // The base handling runs first, then the cast, which throws if the reply is not a name
            // reply.
            RspRolePack.RspRoleGenName stRsp = (RspRolePack.RspRoleGenName)pack;
            Name = stRsp.Name;
        }

        protected override void MockResponse()
        {
            base.MockResponse();

            // Mock path that draws a random name locally instead of waiting for a server reply.
            Name = NameDataConf.Ins.RandomName();
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
        }   
    }
}
