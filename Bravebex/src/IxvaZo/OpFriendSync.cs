/*
 * Replaces the player's friend list with the server's copy: after base processing the list is
 * reset, and one FriendData is built and added for each entry of the response. The mock instead
 * builds one friend per social contact, with RoleID -1 and AcceptKeyGift false.
 */
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
    public class OpFriendSync : QsSyncOperation
    {
        public OpFriendSync(bool checkData) :
            base(checkData)
        {
            _ModID = 114;
            _ReqID = 22003;
            _RspID = 52003;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);

            RspRankPack.RspFriendSyncData stRsp = (RspRankPack.RspFriendSyncData)pack;

            // Resetting first means entries missing from the response vanish locally; an empty
            // response leaves the player with no friends.
            Player.Ins.Friends.Reset();

            for (int i = 0; i < stRsp.friendList.Length; i++)
            {
                RspRankPack.FriendInfo fif = stRsp.friendList[i];

                FriendData fd = new FriendData();

                fd.RoleID = fif.roleID;
                fd.RoleName = fif.name;
                fd.SocialIndex = fif.contackIndex;
                fd.AcceptKeyGift = fif.acceptKey;
                // OpSendKeyGift later checks NextAcceptTime, which this interval sets, against the
                // server timestamp before allowing a gift.
                fd.SetNextAcceptTimeInterval(fif.nextTimeInterval);
                Player.Ins.Friends.AddFriend(fd);
            }
        }

        protected override void MockResponse()
        {
            base.MockResponse();

            Player.Ins.Friends.Reset();
            for (int i = 0; i < Player.Ins.SocialContacts.Count; i++)
            {
                FriendData d = new FriendData();
                d.RoleID = -1;
                d.RoleName = Player.Ins.SocialContacts[i].NickName;
                // SocialIndex is the contact's position in SocialContacts.
                d.SocialIndex = i;
                d.AcceptKeyGift = false;
                d.SetNextAcceptTimeInterval(int.MaxValue);
                Player.Ins.Friends.AddFriend(d);
            }
        }
    }
}
