/*
 * Reports using a set of endless props in the active field (module 107, ids 15002/45002). The
 * request carries the active field's proto id and the props' proto ids in list order, and on
 * success each listed prop's Number drops by one.
 */
using UnityEngine;
using IxvaZo;
using System.Collections.Generic;


namespace IxvaZo
{
    public class OpInfinitePropUse : QsNetOperation
    {
        private List<EndlessPropData> useProps;

        public OpInfinitePropUse(List<EndlessPropData> props)
        {
            _ModID = 107;
            _ReqID = 15002;
            _RspID = 45002;
            useProps = props;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqPropPack.ReqPropUse stReq = (ReqPropPack.ReqPropUse)base.PrepareRequest();
            // Session.ActiveField must be set when the request is built.
            stReq.ID = Player.Ins.Session.ActiveField.ProtoID;
            stReq.PropIDs = new int[useProps.Count];
            for (int i = 0; i < useProps.Count; ++i)
            {
                EndlessPropData p = useProps[i];
                stReq.PropIDs[i] = p.ProtoID;
            }
            return stReq;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            foreach (EndlessPropData p in useProps)
            {
                // Decrements the objects the caller passed in, so a prop listed twice loses two.
                p.Number--;
            }
        }
    }
}
