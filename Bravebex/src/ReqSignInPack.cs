/*
 * Sign-in and main-line gift request packets: each constructor tags the pack with the SignIn group
 * and its eSignInEvent code.
 */
using UnityEngine;

public class ReqSignInPack
{
	public class ReqSignInTakeGift : ReqPack
    {
        public int signInID;

        public ReqSignInTakeGift()
        {
            // Uses the eReviewSignInTakeGift code, where the other classes here use eReq codes.
            SetPacketID(eNetEvent.SignIn, (int)eSignInEvent.eReviewSignInTakeGift);
        }
    }

    public class ReqMainLineTakeGift : ReqPack
    {
        public int id;
        public ReqMainLineTakeGift()
        {
            SetPacketID(eNetEvent.SignIn, (int)eSignInEvent.eReqMainLineTakeGift);
        }
    }

    public class ReqSignInSyncData : ReqPack
    {
        public ReqSignInSyncData()
        {
            SetPacketID(eNetEvent.SignIn, (int)eSignInEvent.eReqSignInSyncData);
        }
    }
}
