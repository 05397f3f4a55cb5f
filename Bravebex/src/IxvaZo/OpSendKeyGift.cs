/*
 * Sends a key gift to a friend (module 114, ids 22002/52002). CanExecute blocks the send while
 * server time is before the friend's NextAcceptTime, and the request carries the friend's role id.
 * The response updates the next accept interval and the AcceptKeyGift flag on the same FriendData
 * the caller passed. Success adds one to both the lifetime and the daily gift counts.
 */
using UnityEngine;
using IxvaZo;
using FendaTix;

namespace IxvaZo
{
    public class OpSendKeyGift : QsNetOperation
    {
        /// <summary>
        /// The caller's own object, so updates made in ProcessResponse are visible wherever the
        /// caller holds it.
        /// </summary>
        public FriendData ToSend;

        public OpSendKeyGift(FriendData friend)
        {
            ToSend = friend;
            _ModID = 114;
            _ReqID = 22002;
            _RspID = 52002;
        }

        public override bool CanExecute()
        {
            bool canexecute = base.CanExecute();

            if (!canexecute)
            {
                return false;
            }

            // Only a timestamp strictly before NextAcceptTime blocks the send, so equal times
            // pass; a block records a time-interval error.
            if (QsTimeUtil.ServerTimeStamp < ToSend.NextAcceptTime)
            {
                Result.SetError(ErrorType.ET_TIME_INTERVAL, 10004, 2);
                canexecute = false;
            }

            return canexecute;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqRankPack.ReqFriendSendKeyGift stReq = (ReqRankPack.ReqFriendSendKeyGift)base.PrepareRequest();
            stReq.friendRoleId = ToSend.RoleID;
            return stReq;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            RspRankPack.RspFriendSendKeyGift stRsp = (RspRankPack.RspFriendSendKeyGift)pack;
            // ProcessResponse reads the response fields directly and does not call the base
            // method.
            ToSend.SetNextAcceptTimeInterval(stRsp.nextTimeInterval);
            ToSend.AcceptKeyGift = stRsp.acceptKey;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            Statistics.Ins.NumKeyGivedHis += 1;
            Statistics.Ins.NumKeyGivedTdy += 1;
        }
    }
}
