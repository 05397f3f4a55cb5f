/*
 * Plain records for leaderboard entries, plus a holder for the best-ranked list and the nearby
 * list. RankHub flags a change on creation and on every Reset, so consumers can tell when to
 * redraw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxvaZo
{
	public class RankData
	{
        public int RoleID;
		public string RoleName;
        public int PortraitId;

		public int Rank;
		public int Score;
		
        public int KnightId;
        public int PetId;

        public int vipLevel;

        public RankData() 
        {  }

        public RankData(int roleId, string roleName, int portraitId, int rank, int score, int knightId, int petId,int vipLevel=0)
        {
            RoleID = roleId;
            RoleName = roleName;
            PortraitId = portraitId;
            Rank = rank;
            Score = score;
            KnightId = knightId;
            PetId = petId;
            this.vipLevel = vipLevel;
        }

        /// <summary>
        /// Returns the same tourist portrait for every entry, whatever PortraitId is.
        /// </summary>
        public Texture PortraitTex
        {
            get { return UIDisplayData.Ins.m_TouristPortrait; }
            
        }

        public string UISpriteName
        {
            // The sprite name is the portrait id as text, for example 7 gives "7".
            get { return PortraitId.ToString(); }
        }
	}

	public sealed class RankHub
	{
		public List<RankData> Best = new List<RankData>();
		public List<RankData> NearBy = new List<RankData>();

		public bool RankChanged = true;
		
		public void Reset()
		{
			RankChanged = true;
			Best.Clear();
			NearBy.Clear();
		}
	}
}
