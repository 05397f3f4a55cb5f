/// <summary>
/// Battle response shapes: per-scene star level and daily play count, per-chapter chest mask and
/// timestamp, resurrection counts and costs, and item ID and count arrays returned after a run, a
/// wipe-out or a chapter box. RspUploadGameData also reports rank movement and the
/// RspRankPack.RankInfo entry that was overtaken.
/// </summary>
public class RspBattlePack {
    public class BattleInfo
    {
        public int sceneID;
        public byte starLv;         //0-3
        public byte numPlayedTdy;   //普通关卡每日最大挑战次数
    }

    public class ChapterInfo
    {
        public int chapterID;
        /// <summary>
        /// Bit i is (chestOpenMask &gt;&gt; i) &amp; 1, so a byte covers at most eight chests; for
        /// example, 6 (110) means chests 1 and 2 are open.
        /// </summary>
        public byte chestOpenMask;  //二进制的每一位表示是否已经打开了哪一项（101表示第0项和第2项已经打开）
        public byte numPlayedTdy;   //章节关卡每日最大挑战次数，ex
        public int  lastTimeStamp;  //上次时间戳
    }

    public class RspBattleSyncData : RspPack
    {
        public int hightScore;
        public BattleInfo[] battles;
        public ChapterInfo[] chapters;
    }

    public class RspEnterBattle : RspPack
    {
        public byte resurrectNum;     //进入战斗已复活次数
        public int resurrectDiamond;  //进入战斗已花费的钻石复活数量
    }

    public class RspBattleResurrect : RspPack
    {
        public int resurrectDiamond; //复活消耗钻石数 
    }

    public class RspUploadGameData : RspPack
    {
        /// <summary>
        /// Sent as two separate arrays, as are the reward lists in RspWipeOut and RspChapterBox.
        /// </summary>
        public int[] TreasureIds;
        public int[] TreasureCounts;
        public int rankOffset;
        public int newRank;
        public RspRankPack.RankInfo OverTaken;
    }

    public class RspWipeOut : RspPack
    {
        public int Coin;
        public int[] TreasureIds;
        public int[] TreasureCounts;
    }

    public class RspChapterBox : RspPack
    {
        public int[] TreasureIds;
        public int[] TreasureCounts;
    }
}
