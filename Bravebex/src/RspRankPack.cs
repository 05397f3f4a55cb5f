/*
 * Rank and friend response packets. Unlike most responses in these files, each of the three
 * packets here sets its own eRsp packet ID in its constructor. RankInfo is also used by
 * RspBattlePack.RspUploadGameData.OverTaken.
 */
using UnityEngine;

public class RspRankPack {
    public class RankInfo
    {
        public int roleID;
        public string name;
        public int pic;
        public int score;
        public int knightID;
        public int petID;
        /// <summary>
        /// The position is carried inside each entry instead of being implied by array order.
        /// </summary>
        public int rank;
        public int vipLevel;
    }

    public class RspRankSyncData : RspPack
    {
        /// <summary>
        /// Two lists: entries around the player and the top entries.
        /// </summary>
        public RankInfo[] aroundInfo;
        public RankInfo[] topInfo;

        public RspRankSyncData()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eRspRankSyncData);
        }
    }

    public class FriendInfo
    {
        public int roleID;
        public string name;
        public int contackIndex;
        public int nextTimeInterval;
        /// <summary>
        /// Defaults to true here but to false in RspFriendSendKeyGift.
        /// </summary>
        public bool acceptKey = true;
    }

    public class RspFriendSyncData : RspPack
    {
        public FriendInfo[] friendList;

        public RspFriendSyncData()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eRspFriendSyncData);
        }
    }

    public class RspFriendSendKeyGift : RspPack
    {
        /// <summary>
        /// Sent back after a gift so the caller can refresh that friend's entry.
        /// </summary>
        public int nextTimeInterval;
        public bool acceptKey = false;

        public RspFriendSendKeyGift()
        {
            SetPacketID(eNetEvent.Rank, (int)eRankEvent.eRspFriendSendKeyGift);
        }
    }
}
