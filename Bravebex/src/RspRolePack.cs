/*
 * Role response packets covering the player's name, icon, keys, currencies, payment and VIP state,
 * along with the results of key use, renaming and name generation.
 */
using UnityEngine;

public class RspRolePack
{
    public class RspRoleInfo : RspPack
    {
        public string roleName;
        public byte rename;
        public int pic;

        /// <summary>
        /// curKey and maxKey are bytes, so neither can exceed 255.
        /// </summary>
        public byte curKey;
        public byte maxKey;
        public int gold;
        public int diamond;
        public int keyTime;
        public int refreshTime;
        public bool acceptKeyGift;

        public byte firstPay;
        public int totalPay;
        public int vipLevel;
        /// <summary>
        /// Starts as ten zeros, so it is never null before it is filled.
        /// </summary>
        public int[] vipGift= new int[10];
    }

    public class RspRefreshKey : RspPack
    {
        public byte curKey;
        public int keyTime;
    }

    public class RspSetRoleInfo : RspPack
    {

    }

    public class RspUseKey : RspPack
    {
        public byte curKey;
        public int keyTime;
    }

    public class RspRoleRename : RspPack
    {
        public byte retCode;
    }

    public class RspRoleReicon : RspPack
    {

    }

    public class RspRoleGenName : RspPack
    {
        public string Name;
    }

    public class RspRoleInviteFriendCnt : RspPack
    {
		/// <summary>
		/// Sets the eRspRoleInviteFriendCnt packet ID, which no other role response here does.
		/// </summary>
		public RspRoleInviteFriendCnt()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eRspRoleInviteFriendCnt);
        }
	}
}
