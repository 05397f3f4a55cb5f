/*
 * Keeps one shared set of player statistics and syncs it with the server through network
 * operations nested in the class. Each tracked quantity is an AllModeRecord of per-mode Records
 * holding today and history maxima and totals. Guide completion is a packed bit array, and
 * equipment counts sit in a slot-and-color dictionary. SyncData.ProcessResponse first clears the
 * shared instance through Reset and then overwrites it from the server reply, so local values
 * survive only where the reply has no field for them. CompleteGuide sets one guide bit after the
 * server confirms it, and the two invite operations only send a count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IxvaZo;

namespace IxvaZo
{
	public sealed class Statistics
	{
		/// <summary>
		/// Four counters for one quantity in one mode: the largest single value and the running
		/// sum, each kept both for the current day and for all history.
		/// </summary>
		public class Record
		{
			public Record()
			{
				Reset();
			}
			/// <summary>
			/// 今日最高
			/// </summary>
			public int TdyMax { get; set; }
			/// <summary>
			/// 今日累计
			/// </summary>
			public int TdyAcc { get; set; }
			/// <summary>
			/// 历史最高
			/// </summary>
			public int HisMax { get; set; }
			/// <summary>
			/// 历史累计
			/// </summary>
			public int HisAcc { get; set; }

			/// <summary>
			/// Raises each maximum only when the new value is larger, and adds the value to both
			/// sums. With TdyMax 5, HisMax 8 and value 7, TdyMax becomes 7, HisMax stays 8 and both
			/// sums grow by 7. A negative value lowers the sums but never the maxima.
			/// </summary>
			public void UpdateValue(int value)
			{
				if (TdyMax < value) { TdyMax = value; }
				if (HisMax < value) { HisMax = value; }
				TdyAcc += value;
				HisAcc += value;
			}

			/// <summary>
			/// Overwrites all four counters at once, unlike UpdateValue, so no comparison with the
			/// current maxima takes place.
			/// </summary>
			public void SyncValues(int TdyMax, int TdyAcc, int HisMax, int HisAcc)
			{
				this.TdyMax = TdyMax;
				this.TdyAcc = TdyAcc;
				this.HisMax = HisMax;
				this.HisAcc = HisAcc;
			}

			public void Reset()
			{
				TdyMax = 0;
				TdyAcc = 0;
				HisMax = 0;
				HisAcc = 0;
			}
		}

		/// <summary>
		/// Groups the Records of the four game modes for one quantity; the setters let a caller
		/// replace a whole Record object.
		/// </summary>
		public class AllModeRecord
		{
			protected Record _BattleEsy = new Record();
			protected Record _BattleHrd = new Record();
			protected Record _Adventure = new Record();
			protected Record _Training = new Record();

			public AllModeRecord()
			{ }

			public Record BattleEsy { get { return _BattleEsy; } set { _BattleEsy = value; } }
			public Record BattleHrd { get { return _BattleHrd; } set { _BattleHrd = value; } }
			public Record Adventure { get { return _Adventure; } set { _Adventure = value; } }
			public Record Training { get { return _Training; } set { _Training = value; } }

			/// <summary>
			/// Only the two battle modes and Adventure are summed; Training counts are left out of
			/// both totals.
			/// </summary>
			public int TdyAcc { get { return BattleEsy.TdyAcc + BattleHrd.TdyAcc + Adventure.TdyAcc; } }
			public int HisAcc { get { return BattleEsy.HisAcc + BattleHrd.HisAcc + Adventure.HisAcc; } }

			public void Reset()
			{
				_BattleEsy.Reset();
				_BattleHrd.Reset();
				_Adventure.Reset();
				_Training.Reset();
			}
		}

		/// <summary>
		/// Reports one finished guide to the server; the local bit is set only in OnSuccess, after
		/// the reply.
		/// </summary>
		public class CompleteGuide : QsNetOperation
		{
			protected int index;

			public CompleteGuide(int idx)
			{
				index = idx;

				_ModID = 113;
				_ReqID = 21002;
				_RspID = 51002;
			}

			public override bool CanExecute()
			{
				// The base checks run first; if they fail, the index check is skipped and their
				// result is returned as is.
				bool can = base.CanExecute();
				if (!can)
				{ return can; }

				/// 数据结构优化：顺序整数＝＞压缩bits编码
				if (index < 0 || index >= GUIDE_NUM)
				{
					/// 请求数据不合法
					_ErrCode.SetError(ETARGET_ERR.ERR_INVALID_DATA);
				}

				// Returns the shared error state rather than a local flag, so an index outside
				// 0..GUIDE_NUM-1 makes the operation refuse to run.
				return _ErrCode.IsAllRight;
			}

			protected override ReqPack PrepareRequest()
			{
				// The base creates the request, which is cast to the guide-done type so the index
				// can be filled in.
				ReqStatisPack.ReqStatisGuideDone req = base.PrepareRequest() as ReqStatisPack.ReqStatisGuideDone;
				req.guideIndex = this.index;
				return req;
			}

			protected override void OnSuccess()
			{
				base.OnSuccess();
				// Marks the guide in the packed bit array at byte index/8, bit index%8. For index
				// 13 that is byte 1 with mask 1<<5 = 0x20; the OR keeps the bits of other guides.
				Statistics.Ins._GuideCompleted[index / 8] |= (byte)(1 << (index % 8));
			}
		}

		/// <summary>
		/// Pulls the full statistics set from the server and replaces local values with it; the
		/// constructor flag turns on a comparison of local and remote values first.
		/// </summary>
		public class SyncData : QsSyncOperation
		{
			public SyncData(bool checkData)
				: base(checkData)
			{
				_ModID = 113;
				_ReqID = 21001;
				_RspID = 51001;
			}

			/// <summary>
			/// Zeroes the same counters that ProcessResponse fills from a reply, but leaves the
			/// guide bits and gem counts untouched.
			/// </summary>
			protected override void MockResponse()
			{
				base.MockResponse();

				Statistics.Ins._NumPlayed.Adventure.HisAcc = 0;
				Statistics.Ins._BossKilled.Adventure.HisAcc = 0;
				Statistics.Ins._Score.Adventure.HisAcc = 0;
				Statistics.Ins._Distance.Adventure.HisAcc = 0;
				Statistics.Ins._NumChests.Adventure.HisAcc = 0;
				Statistics.Ins._NumCoins.Adventure.HisAcc = 0;

				Statistics.Ins._NumPlayed.Adventure.HisMax = 0;
				Statistics.Ins._BossKilled.Adventure.HisMax = 0;
				Statistics.Ins._Score.Adventure.HisMax = 0;
				Statistics.Ins._Distance.Adventure.HisMax = 0;
				Statistics.Ins._NumChests.Adventure.HisMax = 0;
				Statistics.Ins._NumCoins.Adventure.HisMax = 0;

				Statistics.Ins._NumPlayed.Adventure.TdyAcc = 0;
				Statistics.Ins._BossKilled.Adventure.TdyAcc = 0;
				Statistics.Ins._Score.Adventure.TdyAcc = 0;
				Statistics.Ins._Distance.Adventure.TdyAcc = 0;
				Statistics.Ins._NumChests.Adventure.TdyAcc = 0;
				Statistics.Ins._NumCoins.Adventure.TdyAcc = 0;

				Statistics.Ins._NumPlayed.BattleEsy.TdyAcc = 0;
				Statistics.Ins._NumPlayed.BattleEsy.HisAcc = 0;
				Statistics.Ins._NumPlayed.BattleHrd.TdyAcc = 0;
				Statistics.Ins._NumPlayed.BattleHrd.HisAcc = 0;
				Statistics.Ins._NumPlayed.Training.TdyAcc = 0;
				Statistics.Ins._NumPlayed.Training.HisAcc = 0;

				Statistics.Ins.NumKnightLvUpTdy = 0;
				Statistics.Ins.NumKnightStUpTdy = 0;
				Statistics.Ins.NumPetLvUpTdy = 0;
				Statistics.Ins.NumPetStUpTdy = 0;
				Statistics.Ins.NumKeyGivedHis = 0;
				Statistics.Ins.NumKeyReceivedHis = 0;
				Statistics.Ins.NumKeyGivedTdy = 0;
				Statistics.Ins.NumKeyReceivedTdy = 0;
				Statistics.Ins.NumLotteriesTdy = 0;
				Statistics.Ins.NumEquipLvUpTdy = 0;
				Statistics.Ins.NumInviteFriendTdy = 0;

				// Adding 0 for every equipment slot of the first knight and each of the five
				// colors creates any missing dictionary entries at 0 and leaves existing counts
				// unchanged.
				KnightData knt = Player.Ins.Asset.Knights[0];
				for (int iSlot = 0; iSlot < knt.NumEquipSlot; ++iSlot)
				{
					for (int iColor = 0; iColor < 5; ++iColor)
					{
						Statistics.Ins.IncEquipHisAccCnt(iSlot, iColor, 0);
					}
				}
			}

			/// <summary>
			/// The order matters. Optional checks against the old values run first, then Reset,
			/// then the reply is copied field by field, followed by the guide bytes, the equipment
			/// counts and finally the gem counts onto the player's gem objects.
			/// </summary>
			protected override void ProcessResponse(RspPack pack)
			{
				base.ProcessResponse(pack);

				RspStatisPack.RspStatisSyncData rsp = pack as RspStatisPack.RspStatisSyncData;

				// Runs before Reset, so the local values compared are the ones gathered since the
				// last sync.
				if (_CheckData)
				{
					/// assert deep equality
					AssertEqual(Statistics.Ins._NumPlayed.Adventure.HisAcc, rsp.historyAcc.playNum);
					AssertEqual(Statistics.Ins._BossKilled.Adventure.HisAcc, rsp.historyAcc.killBoss);
					AssertEqual(Statistics.Ins._Score.Adventure.HisAcc, rsp.historyAcc.score);
					AssertEqual(Statistics.Ins._Distance.Adventure.HisAcc, rsp.historyAcc.distance);
					AssertEqual(Statistics.Ins._NumChests.Adventure.HisAcc, rsp.historyAcc.chestsNum);
					AssertEqual(Statistics.Ins._NumCoins.Adventure.HisAcc, rsp.historyAcc.coins);

					AssertEqual(Statistics.Ins._BossKilled.Adventure.HisMax, rsp.historyMax.killBoss);
					AssertEqual(Statistics.Ins._Score.Adventure.HisMax, rsp.historyMax.score);
					AssertEqual(Statistics.Ins._Distance.Adventure.HisMax, rsp.historyMax.distance);
					AssertEqual(Statistics.Ins._NumChests.Adventure.HisMax, rsp.historyMax.chestsNum);
					AssertEqual(Statistics.Ins._NumCoins.Adventure.HisMax, rsp.historyMax.coins);

					AssertEqual(Statistics.Ins._NumPlayed.Adventure.TdyAcc, rsp.todayAcc.playNum);
					AssertEqual(Statistics.Ins._BossKilled.Adventure.TdyAcc, rsp.todayAcc.killBoss);
					AssertEqual(Statistics.Ins._Score.Adventure.TdyAcc, rsp.todayAcc.score);
					AssertEqual(Statistics.Ins._Distance.Adventure.TdyAcc, rsp.todayAcc.distance);
					AssertEqual(Statistics.Ins._NumChests.Adventure.TdyAcc, rsp.todayAcc.chestsNum);
					AssertEqual(Statistics.Ins._NumCoins.Adventure.TdyAcc, rsp.todayAcc.coins);

					AssertEqual(Statistics.Ins._NumPlayed.BattleEsy.TdyAcc, rsp.NumBattleEsyTdy);
					AssertEqual(Statistics.Ins._NumPlayed.BattleEsy.HisAcc, rsp.NumBattleEsyTdy);
					AssertEqual(Statistics.Ins._NumPlayed.BattleHrd.TdyAcc, rsp.NumBattleHrdTdy);
					AssertEqual(Statistics.Ins._NumPlayed.BattleHrd.HisAcc, rsp.NumBattleHrdTdy);
					AssertEqual(Statistics.Ins._NumPlayed.Training.TdyAcc, rsp.NumTrainingTdy);
					AssertEqual(Statistics.Ins._NumPlayed.Training.HisAcc, rsp.NumTrainingTdy);

					AssertEqual(Statistics.Ins.NumKnightLvUpTdy, rsp.NumKnightLvUpTdy);
					AssertEqual(Statistics.Ins.NumKnightStUpTdy, rsp.NumKnightStUpTdy);
					AssertEqual(Statistics.Ins.NumPetLvUpTdy, rsp.NumPetLvUpTdy);
					AssertEqual(Statistics.Ins.NumPetStUpTdy, rsp.NumPetStUpTdy);
					AssertEqual(Statistics.Ins.NumKeyGivedHis, rsp.NumKeyGivedHis);
					AssertEqual(Statistics.Ins.NumKeyReceivedHis, rsp.NumKeyReceivedHis);
					AssertEqual(Statistics.Ins.NumKeyGivedTdy, rsp.NumKeyGivedTdy);
					AssertEqual(Statistics.Ins.NumKeyReceivedTdy, rsp.NumKeyReceivedTdy);

					AssertEqual(Statistics.Ins.NumLotteriesTdy, rsp.NumLotteriesTdy);
					AssertEqual(Statistics.Ins.NumEquipLvUpTdy, rsp.NumEquipLvUpTdy);
					AssertEqual(Statistics.Ins.NumInviteFriendTdy, rsp.NumInviteFriend);
				}

				// Clears every record, the scalar counters, the guide bits and the equipment
				// dictionary. Counters the reply does not carry, such as the Adventure TdyMax
				// values, therefore end up as 0.
				Statistics.Ins.Reset();

				// copy historyAcc data
				{
					Statistics.Ins._NumPlayed.Adventure.HisAcc = rsp.historyAcc.playNum;
					Statistics.Ins._BossKilled.Adventure.HisAcc = rsp.historyAcc.killBoss;
					Statistics.Ins._Score.Adventure.HisAcc = rsp.historyAcc.score;
					Statistics.Ins._Distance.Adventure.HisAcc = rsp.historyAcc.distance;
					Statistics.Ins._NumChests.Adventure.HisAcc = rsp.historyAcc.chestsNum;
					Statistics.Ins._NumCoins.Adventure.HisAcc = rsp.historyAcc.coins;
				}

				// copy historyMax data
				{
					Statistics.Ins._NumPlayed.Adventure.HisMax = rsp.historyMax.playNum;
					Statistics.Ins._BossKilled.Adventure.HisMax = rsp.historyMax.killBoss;
					Statistics.Ins._Score.Adventure.HisMax = rsp.historyMax.score;
					Statistics.Ins._Distance.Adventure.HisMax = rsp.historyMax.distance;
					Statistics.Ins._NumChests.Adventure.HisMax = rsp.historyMax.chestsNum;
					Statistics.Ins._NumCoins.Adventure.HisMax = rsp.historyMax.coins;
				}

				// copy todayAcc data
				{
					Statistics.Ins._NumPlayed.Adventure.TdyAcc = rsp.todayAcc.playNum;
					Statistics.Ins._BossKilled.Adventure.TdyAcc = rsp.todayAcc.killBoss;
					Statistics.Ins._Score.Adventure.TdyAcc = rsp.todayAcc.score;
					Statistics.Ins._Distance.Adventure.TdyAcc = rsp.todayAcc.distance;
					Statistics.Ins._NumChests.Adventure.TdyAcc = rsp.todayAcc.chestsNum;
					Statistics.Ins._NumCoins.Adventure.TdyAcc = rsp.todayAcc.coins;
				}

				// copy mode data
				{
					Statistics.Ins._NumPlayed.BattleEsy.TdyAcc = rsp.NumBattleEsyTdy;
					Statistics.Ins._NumPlayed.BattleEsy.HisAcc = rsp.NumBattleEsyTdy;
					Statistics.Ins._NumPlayed.BattleHrd.TdyAcc = rsp.NumBattleHrdTdy;
					Statistics.Ins._NumPlayed.BattleHrd.HisAcc = rsp.NumBattleHrdTdy;
					Statistics.Ins._NumPlayed.Training.TdyAcc = rsp.NumTrainingTdy;
					Statistics.Ins._NumPlayed.Training.HisAcc = rsp.NumTrainingTdy;
				}

				Statistics.Ins.NumKnightLvUpTdy = rsp.NumKnightLvUpTdy;
				Statistics.Ins.NumKnightStUpTdy = rsp.NumKnightStUpTdy;
				Statistics.Ins.NumPetLvUpTdy = rsp.NumPetLvUpTdy;
				Statistics.Ins.NumPetStUpTdy = rsp.NumPetStUpTdy;
				Statistics.Ins.NumKeyGivedHis = rsp.NumKeyGivedHis;
				Statistics.Ins.NumKeyReceivedHis = rsp.NumKeyReceivedHis;
				Statistics.Ins.NumKeyGivedTdy = rsp.NumKeyGivedTdy;
				Statistics.Ins.NumKeyReceivedTdy = rsp.NumKeyReceivedTdy;
				Statistics.Ins.NumLotteriesTdy = rsp.NumLotteriesTdy;
				Statistics.Ins.NumEquipLvUpTdy = rsp.NumEquipLvUpTdy;
				Statistics.Ins.NumInviteFriendTdy = rsp.NumInviteFriend;

				// The local array holds GUIDE_NUM/8 = 128 bytes. A longer remote array is logged
				// and cut to 128 bytes; a shorter one fills only its own length, and the rest
				// stays 0 from Reset.
				if (Statistics.Ins._GuideCompleted.Length < rsp.GuideCompleted.Length)
				{ Debuger.LogError("Remote guide length greater than local length"); }
				// copy guide data from server
				System.Buffer.BlockCopy(rsp.GuideCompleted, 0, Statistics.Ins._GuideCompleted, 0, Math.Min(Statistics.Ins._GuideCompleted.Length, rsp.GuideCompleted.Length));

				// Reset emptied the dictionary, so each entry starts at 0 and adding the remote
				// count sets it; slots and colors outside the reply get no entry until they are
				// read.
				if (rsp.EquipSlotColorCnt != null)
				{
					for (int slot = 0; slot < rsp.EquipSlotColorCnt.Length; ++slot)
					{
						for (int color = 0; color < rsp.EquipSlotColorCnt[slot].Length; ++color)
						{
							Statistics.Ins.IncEquipHisAccCnt(slot, color, rsp.EquipSlotColorCnt[slot][color]);
						}
					}
				}

				// Gem counts are not kept here; they are written onto each gem object whose slot
				// id and level match a reply cell. A gem with no matching cell keeps its previous
				// HisAccNumber.
				if (rsp.GemSlotLevelCnt != null)
				{
					List<IGameProperty> gemProps = Player.Ins.Asset.GetObjects(QsType.Gem);
					List<GemData> gems = new List<GemData>();
					foreach (var g in gemProps)
					{
						gems.Add(g as GemData);
					}
					for (int slot = 0; slot < rsp.GemSlotLevelCnt.Length; ++slot)
					{
						for (int level = 0; level < rsp.GemSlotLevelCnt[slot].Length; ++level)
						{
							// Every gem is checked for each slot and level, so several gems with
							// the same slot and level all receive the same count.
							for (int index = 0; index < gems.Count; ++index)
							{
								if (gems[index].GemSlotId == slot && gems[index].Level == level)
								{
									gems[index].HisAccNumber = rsp.GemSlotLevelCnt[slot][level];
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Twenty-five read-only properties expose slots 0 to 4 by colors 0 to 4 of the equipment
		/// matrix. Each read goes through GetEquipHisAccCnt and so adds a 0 entry when the pair is
		/// missing.
		/// </summary>
		public int TBP_EquipCnt_0_0
		{
			get
			{
				return GetEquipHisAccCnt(0, 0);
			}
		}
		public int TBP_EquipCnt_0_1
		{
			get
			{
				return GetEquipHisAccCnt(0, 1);
			}
		}
		public int TBP_EquipCnt_0_2
		{
			get
			{
				return GetEquipHisAccCnt(0, 2);
			}
		}
		public int TBP_EquipCnt_0_3
		{
			get
			{
				return GetEquipHisAccCnt(0, 3);
			}
		}
		public int TBP_EquipCnt_0_4
		{
			get
			{
				return GetEquipHisAccCnt(0, 4);
			}
		}
		public int TBP_EquipCnt_1_0
		{
			get
			{
				return GetEquipHisAccCnt(1, 0);
			}
		}
		public int TBP_EquipCnt_1_1
		{
			get
			{
				return GetEquipHisAccCnt(1, 1);
			}
		}
		public int TBP_EquipCnt_1_2
		{
			get
			{
				return GetEquipHisAccCnt(1, 2);
			}
		}
		public int TBP_EquipCnt_1_3
		{
			get
			{
				return GetEquipHisAccCnt(1, 3);
			}
		}
		public int TBP_EquipCnt_1_4
		{
			get
			{
				return GetEquipHisAccCnt(1, 4);
			}
		}
		public int TBP_EquipCnt_2_0
		{
			get
			{
				return GetEquipHisAccCnt(2, 0);
			}
		}
		public int TBP_EquipCnt_2_1
		{
			get
			{
				return GetEquipHisAccCnt(2, 1);
			}
		}
		public int TBP_EquipCnt_2_2
		{
			get
			{
				return GetEquipHisAccCnt(2, 2);
			}
		}
		public int TBP_EquipCnt_2_3
		{
			get
			{
				return GetEquipHisAccCnt(2, 3);
			}
		}
		public int TBP_EquipCnt_2_4
		{
			get
			{
				return GetEquipHisAccCnt(2, 4);
			}
		}
		public int TBP_EquipCnt_3_0
		{
			get
			{
				return GetEquipHisAccCnt(3, 0);
			}
		}
		public int TBP_EquipCnt_3_1
		{
			get
			{
				return GetEquipHisAccCnt(3, 1);
			}
		}
		public int TBP_EquipCnt_3_2
		{
			get
			{
				return GetEquipHisAccCnt(3, 2);
			}
		}
		public int TBP_EquipCnt_3_3
		{
			get
			{
				return GetEquipHisAccCnt(3, 3);
			}
		}
		public int TBP_EquipCnt_3_4
		{
			get
			{
				return GetEquipHisAccCnt(3, 4);
			}
		}
		public int TBP_EquipCnt_4_0
		{
			get
			{
				return GetEquipHisAccCnt(4, 0);
			}
		}
		public int TBP_EquipCnt_4_1
		{
			get
			{
				return GetEquipHisAccCnt(4, 1);
			}
		}
		public int TBP_EquipCnt_4_2
		{
			get
			{
				return GetEquipHisAccCnt(4, 2);
			}
		}
		public int TBP_EquipCnt_4_3
		{
			get
			{
				return GetEquipHisAccCnt(4, 3);
			}
		}
		public int TBP_EquipCnt_4_4
		{
			get
			{
				return GetEquipHisAccCnt(4, 4);
			}
		}

		/******************************************************************************/
		private static readonly Statistics instance = new Statistics();
		/// <summary>
		/// The static readonly field is built once when the class is initialized; all nested
		/// operations read and write through this instance.
		/// </summary>
		public static Statistics Ins { get { return instance; } }
		/******************************************************************************/

		public Statistics()
		{ }
		/// <summary>
		/// Number of guide flags, eight per byte of _GuideCompleted: 1024 flags take 128 bytes.
		/// </summary>
		public const int GUIDE_NUM = 1024;

		#region Member variables

		private int _TODO = 0;
		private int _InviteCnt = 0;
		public AllModeRecord _NumPlayed = new AllModeRecord();
		public AllModeRecord _BossKilled = new AllModeRecord();
		public AllModeRecord _Score = new AllModeRecord();
		public AllModeRecord _Distance = new AllModeRecord();
		public AllModeRecord _NumChests = new AllModeRecord();
		public AllModeRecord _NumCoins = new AllModeRecord();

		byte[] _GuideCompleted = new byte[GUIDE_NUM / 8];

		public int NumKnightLvUpTdy { get; set; }
		public int NumKnightStUpTdy { get; set; }
		public int NumPetLvUpTdy { get; set; }
		public int NumPetStUpTdy { get; set; }
		public int NumLotteriesTdy { get; set; }
		public int NumKeyGivedTdy { get; set; }
		public int NumKeyReceivedTdy { get; set; }
		public int NumKeyGivedHis { get; set; }
		public int NumKeyReceivedHis { get; set; }
		public int NumEquipLvUpTdy { get; set; }
		public int NumInviteFriendTdy { get; set; }

		/// <summary>
		/// Tests bit idx%8 of byte idx/8, the same packing CompleteGuide writes; idx 13 reads byte
		/// 1 with mask 0x20. Indices of GUIDE_NUM or more report false instead of reading past the
		/// array.
		/// </summary>
		public bool GuideCompleted(int idx)
		{
			if (idx >= GUIDE_NUM)
			{ return false; }
			return ((_GuideCompleted[idx / 8] & (1 << (idx % 8))) != 0);
		}

		public int TODO { get { return _TODO; } set { _TODO = value; } }
		public int InviteCnt { get { return _InviteCnt; } set { _InviteCnt = value; } }

		public void Reset()
		{
			_NumPlayed.Reset();
			_BossKilled.Reset();
			_Score.Reset();
			_Distance.Reset();
			_NumChests.Reset();
			_NumCoins.Reset();

			// These counters are cleared through Ins, so on an instance other than the shared one
			// they reset the shared values, while the records above are this object's own.
			Ins.NumKnightLvUpTdy = 0;
			Ins.NumKnightStUpTdy = 0;
			Ins.NumPetLvUpTdy = 0;
			Ins.NumPetStUpTdy = 0;
			Ins.NumKeyGivedHis = 0;
			Ins.NumKeyReceivedHis = 0;
			Ins.NumKeyGivedTdy = 0;
			Ins.NumKeyReceivedTdy = 0;

			Ins.NumLotteriesTdy = 0;
			Ins.NumEquipLvUpTdy = 0;

			// Zeroes all guide bits and drops every slot and color entry, so later reads start
			// again from 0.
			System.Array.Clear(_GuideCompleted, 0, _GuideCompleted.Length);
			EquipColorCnt.Clear();
		}
		#endregion

		public AllModeRecord NumPlayed
		{
			get { return _NumPlayed; }
			set { _NumPlayed = value; }
		}

		public AllModeRecord BossKilled
		{
			get { return _BossKilled; }
			set { _BossKilled = value; }
		}

		public AllModeRecord Score
		{
			get { return _Score; }
			set { _Score = value; }
		}

		public AllModeRecord Distance
		{
			get { return _Distance; }
			set { _Distance = value; }
		}

		public AllModeRecord NumChests
		{
			get { return _NumChests; }
			set { _NumChests = value; }
		}

		public AllModeRecord NumCoins
		{
			get { return _NumCoins; }
			set { _NumCoins = value; }
		}

		#region Equip view related
		/// <summary>
		/// Dictionary key for one slot and color. Because it is a struct with no custom equality,
		/// two keys with equal Slot and Color find the same entry.
		/// </summary>
		public struct EquipKey
		{
			public int Slot;
			public int Color;
			public EquipKey(int s, int c)
			{
				Slot = s;
				Color = c;
			}
		}

		// How many time will be equip used (conbined from different knights)
		Dictionary<EquipKey, int> EquipColorCnt = new Dictionary<EquipKey, int>();


		/// slot * color matrix of historic accumulated count
		public int GetEquipHisAccCnt(int slot, int color)
		{
			// Reading a missing pair stores 0 for it before returning, so a read also grows the
			// dictionary.
			EquipKey k = new EquipKey(slot, color);
			if (!EquipColorCnt.ContainsKey(k))
			{
				EquipColorCnt[k] = 0;
			}
			return EquipColorCnt[k];
		}

		/// <summary>
		/// Creates the pair at 0 if absent, then adds inc. With no entry and inc 3, the stored
		/// count becomes 3; a negative inc lowers it.
		/// </summary>
		public void IncEquipHisAccCnt(int slot, int color, int inc)
		{
			EquipKey k = new EquipKey(slot, color);
			if (!EquipColorCnt.ContainsKey(k))
			{
				EquipColorCnt[k] = 0;
			}
			EquipColorCnt[k] += inc;
		}

		#endregion

		/// <summary>
		/// Sends an invite count to the server. OnSuccess only runs the base handling, so InviteCnt
		/// and NumInviteFriendTdy are not changed here.
		/// </summary>
		public class UpdateInviteFriendCnt : QsNetOperation
		{
			public int _inviteCnt;
			public UpdateInviteFriendCnt(int inviteCnt)
			{
				_ModID = 103;
				_ReqID = 11010;
				_RspID = 41010;

				_inviteCnt = inviteCnt;
			}

			protected override ReqPack PrepareRequest()
			{
				var req = base.PrepareRequest() as ReqRolePack.ReqRoleInviteFriendCnt;
				req.count = _inviteCnt;
				return req;
			}

			protected override void MockResponse()
			{
				base.MockResponse();
			}

			protected override void OnSuccess()
			{
				base.OnSuccess();

			}
		}

		/// <summary>
		/// Sends a count under the same module, request and response ids as UpdateInviteFriendCnt;
		/// OnSuccess changes no local statistics.
		/// </summary>
		public class UpdateBindingCnt : QsNetOperation
		{
			public int _inviteCnt;
			public UpdateBindingCnt(int inviteCnt)
			{
				_ModID = 103;
				_ReqID = 11010;
				_RspID = 41010;

				_inviteCnt = inviteCnt;
			}

			protected override ReqPack PrepareRequest()
			{
				var req = base.PrepareRequest() as ReqRolePack.ReqRoleInviteFriendCnt;
				req.count = _inviteCnt;
				// Setting type is the only difference from UpdateInviteFriendCnt, whose request
				// leaves type as the base built it.
				req.type = 2;
				return req;
			}

			protected override void MockResponse()
			{
				base.MockResponse();
			}

			protected override void OnSuccess()
			{
				base.OnSuccess();

			}
		}

	}
}
