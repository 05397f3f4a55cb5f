/*
 * Refreshes the leaderboard: after a reset, the response's top list fills Rankings.Best and the
 * list around the player fills Rankings.NearBy, each entry copied field by field into a new
 * RankData. OnSuccess sorts both lists with Comparator and clears RankChanged. MockResponse builds
 * both lists from the player's social contacts with descending scores and random knight and pet
 * ids, then writes the player's own id and name into the middle entry of NearBy.
 */
using System;
using UnityEngine;
using System.Collections;
using IxvaZo;
using System.Collections.Generic;
using FendaTix;

namespace IxvaZo
{
    public class OpRankSync : QsSyncOperation
    {
        public OpRankSync(bool checkData) :
            base(checkData)
        {
            _ModID = 114;
            _ReqID = 22001;
            _RspID = 52001;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);

            RspRankPack.RspRankSyncData stRsp = (RspRankPack.RspRankSyncData)pack;

            // Reset is called once, before either list is filled; entries are appended in response
            // order and sorted only later in OnSuccess.
            Player.Ins.Rankings.Reset();
            for (int i = 0; i < stRsp.topInfo.Length; i++)
            {
                RspRankPack.RankInfo ri = stRsp.topInfo[i];

                RankData rd = new RankData();
                rd.RoleID = ri.roleID;
                rd.RoleName = ri.name;
                rd.PortraitId = ri.pic;
                rd.Rank = ri.rank;
                rd.Score = ri.score;
                rd.KnightId = ri.knightID;
                rd.PetId = ri.petID;
                rd.vipLevel = ri.vipLevel;
                Player.Ins.Rankings.Best.Add(rd);
            }
            for (int i = 0; i < stRsp.aroundInfo.Length; i++)
            {
                RspRankPack.RankInfo ri = stRsp.aroundInfo[i];

                RankData rd = new RankData();
                rd.RoleID = ri.roleID;
                rd.RoleName = ri.name;
                rd.PortraitId = ri.pic;
                rd.Rank = ri.rank;
                rd.Score = ri.score;
                rd.KnightId = ri.knightID;
                rd.PetId = ri.petID;
                rd.vipLevel = ri.vipLevel;
                Player.Ins.Rankings.NearBy.Add(rd);
            }
        }

        /// <summary>
        /// Orders by Score descending, then by Rank ascending on ties. Example: scores 500 and 800
        /// put 800 first; two entries scoring 500 with ranks 7 and 3 put rank 3 first.
        /// </summary>
        private int Comparator(RankData a, RankData b)
        {
            // in case they have the same score
            if (!a.Score.Equals(b.Score))
            {
                // invert the order
                return -a.Score.CompareTo(b.Score);
            }
            else
            {
                return a.Rank.CompareTo(b.Rank);
            }
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // Both lists stay in server order until success, when they are sorted in place.
            Player.Ins.Rankings.Best.Sort(Comparator);
            Player.Ins.Rankings.NearBy.Sort(Comparator);

            Player.Ins.Rankings.RankChanged = false;
        }

        protected override void MockResponse()
        {
            base.MockResponse();

            Player.Ins.Rankings.Reset();
            for (int i = 0; i < Player.Ins.SocialContacts.Count; i++)
            {
                RankData d = new RankData();
                d.RoleID = -1;
                d.RoleName = Player.Ins.SocialContacts[i].NickName;
                // Contact 0 gets score 10000 and rank 1, contact 1 gets 9999 and rank 2, and so
                // on, so the sort in OnSuccess keeps contact order.
                d.Score = 10000 - i;
                d.Rank = i + 1;
                d.PortraitId = 0;

                IList<KnightModel> km = ModelHub.Ins.GetModels<KnightModel>();
                IList<PetModel> pm = ModelHub.Ins.GetModels<PetModel>();

                d.KnightId = km[UnityEngine.Random.Range(0, km.Count - 1)].ProtoID;
                d.PetId = pm[UnityEngine.Random.Range(0, pm.Count - 1)].ProtoID;

                Player.Ins.Rankings.Best.Add(d);
            }

            // NearBy receives the same kind of generated entries as Best, one per contact.
            for (int i = 0; i < Player.Ins.SocialContacts.Count; i++)
            {
                RankData d = new RankData();
                d.RoleID = -1;
                d.RoleName = Player.Ins.SocialContacts[i].NickName;
                d.Score = 10000 - i;
                d.Rank = i + 1;
                d.PortraitId = 0;

                IList<KnightModel> km = ModelHub.Ins.GetModels<KnightModel>();
                IList<PetModel> pm = ModelHub.Ins.GetModels<PetModel>();

                d.KnightId = km[UnityEngine.Random.Range(0, km.Count - 1)].ProtoID;
                d.PetId = pm[UnityEngine.Random.Range(0, pm.Count - 1)].ProtoID;

                Player.Ins.Rankings.NearBy.Add(d);
            }

            // The guard avoids indexing an empty list; with 5 contacts the player takes over entry
            // 5 / 2 = 2, the third one, keeping that entry's score and rank.
            if (Player.Ins.SocialContacts.Count > 0)
            {
                int i = Player.Ins.SocialContacts.Count / 2;
                Player.Ins.Rankings.NearBy[i].RoleID = Player.Ins.PlayerID;
                Player.Ins.Rankings.NearBy[i].RoleName = Player.Ins.NickName;
            }
        }
    }
}
