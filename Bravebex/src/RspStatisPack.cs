/*
 * Statistics response: run totals for all time, all-time maxima and today, each held in
 * StatisInfo; daily and historical counters for upgrades, battles, purchases and key gifts; guide
 * progress; and nested count tables for equipment and gem slots.
 */
using UnityEngine;

public class RspStatisPack {
    public class StatisInfo
    {
        public int playNum;
        public int killBoss;
        public int score;
        public int distance;
        public int chestsNum;
        public int coins;
    }

    public class RspStatisSyncData : RspPack
    {
        //本次统计数字
        public StatisInfo historyAcc = new StatisInfo();
        /// <summary>
        /// Maximum values, as opposed to the accumulated totals in historyAcc.
        /// </summary>
        public StatisInfo historyMax = new StatisInfo();

        //今日统计数字
        public StatisInfo todayAcc = new StatisInfo();
        /// <summary>
        /// The Tdy counters are per day; NumKeyGivedHis and NumKeyReceivedHis are totals over all
        /// time.
        /// </summary>
        public int NumKnightLvUpTdy;
        public int NumKnightStUpTdy;
        public int NumPetLvUpTdy;
        public int NumPetStUpTdy;

        public int NumTrainingTdy;
        public int NumBattleEsyTdy;
        public int NumBattleHrdTdy;

        public int NumDiamondBuyKeyTdy;
        public int NumDiamondBuyCoinTdy;

        public int NumKeyGivedHis;
        public int NumKeyReceivedHis;
        public int NumKeyGivedTdy;
        public int NumKeyReceivedTdy;

        public int NumEquipLvUpTdy;

        public int NumLotteriesTdy;
        public int NumInviteFriend;

        /// <summary>
        /// An sbyte array that is null unless it is filled.
        /// </summary>
        public sbyte[] GuideCompleted;

        /// <summary>
        /// Jagged arrays whose rows may differ in length; both are null unless they are filled.
        /// </summary>
        public int[][] EquipSlotColorCnt;
        public int[][] GemSlotLevelCnt;

        /// <summary>
        /// Sets the eRspStatisInfo packet ID.
        /// </summary>
        public RspStatisSyncData()
        {
            SetPacketID(eNetEvent.Statis, (int)eStatisEvent.eRspStatisInfo);
        }
    }

    public class RspStatisGuideDone : RspPack
    {
    }

}
