/*
 * Describes friends and keeps them in FriendHub's list. Each FriendData links to an entry in
 * Player.Ins.SocialContacts through SocialIndex. When that link is missing, it falls back to its
 * own RoleName and a tourist portrait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxvaZo
{
    public class FriendData
    {
        public int RoleID;
        public string RoleName;
        public int SocialIndex;
        public bool AcceptKeyGift;
        public int NextAcceptTime = int.MaxValue;
        
        public SocialData SocialInfo
        {
            get
            {
                // An index outside the list's bounds, including any negative value, yields null
                // instead of throwing. The lookup is repeated on every get.
                if (SocialIndex >= 0 && SocialIndex < Player.Ins.SocialContacts.Count)
                {
                    return Player.Ins.SocialContacts[SocialIndex];
                }
                return null;
            }
        }

        public string NickName
        {
            get
            {
                if (SocialInfo != null)
                {
                    return SocialInfo.NickName;
                }

                return RoleName;
            }
        }

        public Texture PortraitTex
        {
            get
            {
                if (SocialInfo != null)
                {
                    return SocialInfo.remoteTex.Tex;
                }

                // Default Texture for Tourist User
                return UIDisplayData.Ins.m_TouristPortrait;
            }
        }

        public void SetNextAcceptTimeInterval(int nextTimeInterval)
        {
            // int.MaxValue is stored as it is instead of being added to the server timestamp. Any
            // other interval becomes an absolute time, so a timestamp of 5000 plus 300 gives 5300.
            if (nextTimeInterval == int.MaxValue)
            {
                NextAcceptTime = int.MaxValue;
            }
            else
            {
                NextAcceptTime = QsTimeUtil.ServerTimeStamp + nextTimeInterval;
            }
        }
    }

    public sealed class FriendHub
    {

        public List<FriendData> FriendList = new List<FriendData>();

        public void Reset()
        {
            FriendList.Clear();
        }

        public void AddFriend(FriendData f)
        {
            FriendList.Add(f);
        }

        public FriendData GetByRoleId(int roldId)
        {
            // Returns the first friend with that role ID, or null if there is none. AddFriend does
            // not check for duplicates.
            return FriendList.Find(x => x.RoleID == roldId);
        }
    }
}
