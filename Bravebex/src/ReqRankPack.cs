/*
 * Rank and friend request packets: each constructor tags the pack with the Rank group and its
 * eRankEvent code.
 */
using UnityEngine;

public class ReqRankPack
{
	public class ReqRankSyncData : ReqPack
    {
        public ReqRankSyncData()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eReqRankSyncData);
        }
    }

    public class ReqFriendSyncData : ReqPack
    {
        public ReqFriendSyncData()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eReqFriendSyncData);
        }
    }

    public class ReqFriendSendKeyGift : ReqPack
    {
        /// <summary>
        /// The only field here; it names the friend who receives the key gift.
        /// </summary>
        public int friendRoleId;
        public ReqFriendSendKeyGift()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eReqFriendSendKeyGift);
        }
    }
}
