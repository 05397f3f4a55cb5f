/*
 * Knight response packets: the sync carries the knight list and an activeId, and the other
 * responses carry no fields beyond the RspPack state, except for a levels value on the equip sync.
 */
using UnityEngine;

public class RspKnightPack {
    public class KnightInfo
    {
        public int id;
        public int level;
        public byte starLv;
        /// <summary>
        /// embed, equipId and equipInsId are arrays that stay null unless they are filled.
        /// </summary>
        public int[] embed;

        public int[] equipId;
        public int[] equipInsId;
        public int time;
    }

    public class RspKnightSyncData : RspPack
    {
        public KnightInfo[] listInfo;
        public int activeId;
    }

    public class RspKnightUpgrade : RspPack
    {
    }

    public class RspKnightBuy : RspPack
    {
    }

    public class RspKnightActivate : RspPack
    {
    }

    public class RspKnightSyncGems : RspPack
    {
    }
    public class RspKnightSelect : RspPack
    {

    }
    /// <summary>
    /// The only knight response here, apart from the sync, that adds a field.
    /// </summary>
    public class RspKnightSyncEquips : RspPack
    {
        public int levels;
    }
}
