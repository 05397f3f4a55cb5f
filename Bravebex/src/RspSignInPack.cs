/*
 * Sign-in and main-line gift responses; the sync and the main-line take both use MainLineGift to
 * describe the current or next gift.
 */
using UnityEngine;

public class RspSignInPack {
    public class SignInInfo
    {
        public int RewardId;
        public int RewardCnt;

        /// <summary>
        /// A multiplier sent beside each reward.
        /// </summary>
        public int CntMulti;
    }

    public class RspSignInTakeGift : RspPack
    {
        public int[] ids;
        public int[] values;
    }

    public class MainLineGift
    {
        public int GiftId;
        public bool CanReceive;

        /// <summary>
        /// RewardIds and RewardParams are two separate arrays, both null unless they are filled.
        /// </summary>
        public int[] RewardIds;
        public int[] RewardParams;
    }

    public class RspMainLineTakeGift : RspPack
    {
        public int[] CurRewardIds;
        public int[] CurRewardParams;

        /// <summary>
        /// Returns the following gift, so no separate sync is needed after taking one.
        /// </summary>
        public MainLineGift nextMainLineGift;
    }

    public class RspSignInSyncData : RspPack
    {
        public int NumDelivered;
        public int NumReceived;
        public SignInInfo[] allSignIns;
        public MainLineGift curMainLineGift;
        /// <summary>
        /// Sent with the sync counts and gift lists.
        /// </summary>
        public int NextSyncTime;
    }
}
