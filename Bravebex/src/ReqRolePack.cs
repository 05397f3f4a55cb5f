/*
 * Role request packets: each nested ReqPack subclass tags itself with the Role group and its
 * eRoleEvent code in its constructor, and its fields carry that action's arguments. ReqFriendInfo
 * is a plain element type and not a packet. ReqUploadCustomEvent also renders its fields as text
 * through ToString.
 */
using UnityEngine;

public class ReqRolePack
{
	/// <summary>
	/// Has no packet ID; here it serves only as the element type of ReqRoleInfo.friendList.
	/// </summary>
	public class ReqFriendInfo
	{
		public string open_id;
	}

	public class ReqRoleInfo : ReqPack
    {
        /// <summary>
        /// Null unless the caller assigns it.
        /// </summary>
        public ReqFriendInfo[] friendList;
		
        public ReqRoleInfo()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRoleInfo);
        }
    }

    public class ReqRefreshKey : ReqPack
    {
        public ReqRefreshKey()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRefreshKey);
        }
    }

    public class ReqUseKey : ReqPack
    {
        public byte num;

        public ReqUseKey()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqUseKey);
            // One key per request unless changed; as a byte it cannot exceed 255.
            num = 1;
        }
    }

    public class ReqSetRoleInfo : ReqPack
    {
        public bool acceptKeyGift;

        public ReqSetRoleInfo()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqSetRoleInfo);
        }
    }

    public class ReqRoleRename : ReqPack
    {
        public string name;

        public ReqRoleRename()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRoleRename);
        }
    }

    public class ReqRoleReicon : ReqPack
    {
        public int iconIndex;

        public ReqRoleReicon()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRoleReIcon);
        }
    }

    public class ReqRoleGenName : ReqPack
    {
        public ReqRoleGenName()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRoleGenName);
        }
    }
	
	public class ReqRoleInviteFriendCnt : ReqPack
	{
	    public int count;
	    /// <summary>
	    /// Defaults to 1.
	    /// </summary>
	    public int type = 1; //1是邀请好友  2是模拟分享
		public ReqRoleInviteFriendCnt()
		{
			SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqRoleInviteFriendCnt);
		}
	}

    public class ReqUploadErrorLog : ReqPack
    {
        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public string errLog = string.Empty;

        public ReqUploadErrorLog()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqUploadErrorLog);
        }
    }

    public class ReqUploadCustomEvent : ReqPack
    {
        public string customEvent;
        public int fightValue;
        public int knightID;
        /// <summary>
        /// The field name is spelled kngihtLv, and ToString uses the same label.
        /// </summary>
        public int kngihtLv;
        public int knightStar;
        public int petID;
        public int petLv;
        public int petStar;
        public int battleCount;
        public int coin;
        public int diamond;
        public ReqUploadCustomEvent()
        {
            SetPacketID(eNetEvent.Role, (int)eRoleEvent.eReqUploadCustomEvent);
        }

        /// <summary>
        /// Joins the eleven fields declared here into one "name:value" line, separated by ", " and
        /// in declaration order, leaving out deviceID and version. A null customEvent prints as
        /// "customEvent:," because concatenating null yields an empty string.
        /// </summary>
        public override string ToString()
        {
            return "customEvent:" + customEvent+", " +
                    "fightValue:" + fightValue + ", " +
                    "knightID:" + knightID + ", " +
                    "kngihtLv:" + kngihtLv + ", " +
                    "knightStar:" + knightStar + ", " +
                    "petID:" + petID + ", " +
                    "petLv:" + petLv + ", " +
                    "petStar:" + petStar + ", " + 
                    "battleCount:" + battleCount + ", " +
                    "coin:" + coin +", " +
                    "diamond:" + diamond;
        }
    }
}
