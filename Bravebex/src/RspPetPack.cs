/*
 * Pet response packets: the sync carries each pet's id, level, star level and time plus an
 * activeId, while the action responses add no fields.
 */
using UnityEngine;

public class RspPetPack {
    public class PetInfo
    {
        public int id;
        public int level;
        public byte starLv;

        public int time;
    }

    public class RspPetSyncData : RspPack
    {
        public PetInfo[] listInfo;
        public int activeId;
    }

    /// <summary>
    /// An empty body, so any result lives only in the inherited state byte.
    /// </summary>
    public class RspPetUpgrade : RspPack
    {
    }

    public class RspPetBuy : RspPack
    {
    }

    public class RspPetActivate : RspPack
    {
    }

    public class RspPetSelect : RspPack
    {

    }
}
