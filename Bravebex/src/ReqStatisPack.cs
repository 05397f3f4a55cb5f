/*
 * Statistics request packets tagged with the Statis group.
 */
using UnityEngine;

public class ReqStatisPack
{
    public class ReqStatisSyncData : ReqPack
    {
        public ReqStatisSyncData()
        {
            // Sends the eReqStatisInfo code.
            SetPacketID(eNetEvent.Statis, (int)eStatisEvent.eReqStatisInfo);
        }
    }

    public class ReqStatisGuideDone : ReqPack
    {
        public int guideIndex;

        public ReqStatisGuideDone()
        {
            SetPacketID(eNetEvent.Statis, (int)eStatisEvent.eReqGuideDone);
        }
    }

}
