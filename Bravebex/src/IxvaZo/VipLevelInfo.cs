/*
 * Holds one entry per VIP level in a shared singleton, keyed by level id. Parse takes a row of
 * eighteen text fields, converts them to numbers and lists, and stores the entry. The entry
 * helpers split "model:count" gift lists and colon-separated costs. IVIPGoodDouble searches levels
 * from 0 upward for one whose extra sign reward list names a given index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;

namespace IxvaZo
{
	public sealed class VipLevelInfo
	{
		/// <summary>
		/// VipEntry is a struct, so entries read from the map are copies; a change sticks only if
		/// it is stored back.
		/// </summary>
		public struct VipEntry
		{
			public int id { get; set; }// vip等级
			public int NeedDiamond { get; set; }// 升级至该级别所需总钻石数
			public string Description { get; set; }// 描述
			public int KeyCount { get; set; }//钥匙容量
			public int CoinCount;// 每日开启钥匙消耗金币数量

			public int WipeoutCardCount;// 每日扫荡卡数量
			public int DiamondWipeout;


			public int MaxKey;// 钥匙值上限制
			public int LotteryFlag;// 抽奖次数
			public int BagSpace;	// 背包空间
			public string[] ExtraSignReward;
			public float EquipCoinRatio;
			public int DailyCoinLimit;
			public int DailyChestLimit;

			public int CoolDownTime;


			public string VIPGift;// 每个vip等级相应的战斗卡礼包

			public int giftCostRealDiamond;
			public int giftCostOriginalDiamond;
			
			public List<int> GiftModels;
			public List<int> GiftCounts;

			public string VIPGiftName
			{
				// For example, id 3 gives "VIP3超级礼包".
				get{return "VIP" + id + "超级礼包";}
			}

			public void setGiftCostReal(string VipCost)
			{
				// VipDiamond5:50
				string[] vipCostDiamond = VipCost.Split(new char[] { ':' });
				// Only the part after the single colon is parsed; any other part count gives 0,
				// and text that is not a number makes int.Parse throw.
				if (vipCostDiamond.Length == 2) {
					giftCostRealDiamond = int.Parse (vipCostDiamond [1]);		
				}else {
					giftCostRealDiamond = 0;
				}
			}
			
			public void setGiftCostOriginal(string VipCost)
			{
				// VipOriginalDiamond5:4400
				string[] vipCostDiamond = VipCost.Split (new char[]{':'});
				if (vipCostDiamond.Length == 2) {
					giftCostOriginalDiamond = int.Parse (vipCostDiamond [1]);
				} else {
					giftCostOriginalDiamond = 0;
				}
			}

			public void setVIPGift (string vipGift)
			{
				VIPGift = vipGift;
				GiftModels = new List<int>();
				GiftCounts = new List<int>();
				// Items without exactly one colon are skipped, which keeps the two lists
				// index-aligned; for example, "1001:2,1002:5" gives models 1001, 1002 and counts
				// 2, 5.
				string[] cards = VIPGift.Split (new char[]{ ',' });
				for (int i = 0; i < cards.Length; ++i) {
					string[] info = cards [i].Split (new char[]{ ':' });
					if (info.Length == 2) {
						int modelID = int.Parse (info [0]);
						int count = int.Parse (info [1]);
						GiftModels.Add (modelID);
						GiftCounts.Add (count);
					}
				}
			}
		}


		public Dictionary<int , VipEntry> vipLevelMap = new Dictionary<int, VipEntry>();

		private static readonly VipLevelInfo instance = new VipLevelInfo();
		public static VipLevelInfo Ins
		{
			get { return instance; }
		}
		public VipLevelInfo()
		{
		}


		
		public void Parse(string p0, string p1, string p2, string p3, string p4, string p5, string p6, 
		                  string p7, string p8, string p9, string p10, string p11, string p12, string p13,
		                  string p14, string p15, string p16, string p17)
		{
			VipEntry vip;
			vip = new VipEntry ();
			vip.id = int.Parse (p0);
			vip.NeedDiamond = int.Parse (p1);
			vip.Description = p2;
			vip.KeyCount = int.Parse (p3);
			vip.CoinCount = int.Parse (p4);
			vip.WipeoutCardCount = int.Parse (p5);
			vip.DiamondWipeout = int.Parse (p6);
			vip.MaxKey = int.Parse (p7);
			vip.LotteryFlag = int.Parse (p8);
			vip.BagSpace = int.Parse (p9);
			vip.ExtraSignReward = p10.Split (new char[]{','});
			// Drops the last character and divides by 100; for example, "150%" becomes 1.5. An
			// empty value makes Substring throw.
			vip.EquipCoinRatio = int.Parse (p11.Substring(0, p11.Length-1)) / 100.0f;
			vip.DailyCoinLimit = int.Parse (p12);
			vip.DailyChestLimit = int.Parse (p13);
			vip.CoolDownTime = int.Parse (p14);
			vip.setVIPGift (p15);
			vip.setGiftCostReal (p16);
			vip.setGiftCostOriginal (p17);

			// Assigned through the indexer, so a duplicate id replaces the earlier entry.
			vipLevelMap[vip.id] = vip;
		}

		/// <summary>
		/// 验证物品 是否享受VIP等级提升的双倍
		/// </summary>
		public bool IVIPGoodDouble(int index, int vipLevel, ref int refVip)
		{
			// Levels outside 0 to 10 return false at once; refVip is written only on a match.
			if(vipLevel < 0 || vipLevel > 10)
			{
				return false;
			}
			for(int vIPLv = 0; vIPLv <= vipLevel; vIPLv++)
			{
				// Every level from 0 to vipLevel must be in the map, or the lookup throws
				// KeyNotFoundException.
				string[] VIPTables = vipLevelMap[vIPLv].ExtraSignReward;
				for(int vIP = 0; vIP < VIPTables.Length; vIP++)
				{
					// Compares as text, so index 7 matches "7" but not "07"; the lowest level that
					// lists the index wins.
					if(VIPTables[vIP].Equals(index + ""))
					{
						refVip = vIPLv;
						return true;
					}
				}
			}
			return false;
		}







	}


} // namespace IxvaZo
