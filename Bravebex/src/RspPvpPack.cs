/*
 * PvP response packets built around Record, which holds one match with matching My and Oppo
 * fields. Match and query responses return one Record, the sync returns an array of them, and
 * cancel and award responses carry at most a Result.
 */
using UnityEngine;

public class RspPvpPack
{
    /// <summary>
    /// Most fields come in My and Oppo pairs; only the opponent has a nickname and a portrait URL.
    /// </summary>
    public class Record
    {
        public int      RecordId;   
        public int      TimeStamp;  
        public int      ArenaId;
        public int      Result;     
        public int      State;      
        public int      MyPortraitId;
        public int      MyScore;    
        public int      MyAbility;
        public int      MyKnightId; 
        public int      MyPetId;
        /// <summary>
        /// Score gains are floats, while the scores themselves are ints.
        /// </summary>
        public float    MyScoreGain;
        public string   OppoNickName;
        public string   OppoPortraitUrl;
        public int      OppoPortraitId;
        public int      OppoScore;
        public int      OppoAbility;
        public int      OppoKnightId; 
        public int      OppoPetId;
        public float    OppoScoreGain;
        public int      MyVipLevel;
        public int      OppoVipLevel;
    }

    /// <summary>
    /// Result is a separate int from the inherited state byte.
    /// </summary>
    public class RspMatch : RspPack
    {
        public int Result;
        public Record Rec;
    }

    public class RspMatchCancel : RspPack
    {
        public int Result;
    }

    public class RspSyncRecords : RspPack
    {
        public Record[] Records;
    }

    public class RspQueryResult : RspPack
    {
        public Record Rec;
    }

    public class RspReceiveAwards : RspPack
    {
    }
}
