/*
 * Prop and equipment response packets: stack counts for props, per-instance records for equipment,
 * and the result of an upgrade or fragment combination.
 */
using UnityEngine;

public class RspPropPack {
    public class PropInfo
    {
        public int id;
        public int num;
    }

    public class EquipInfo
    {
        public int guid;
        /// <summary>
        /// Pairs with guid to identify one equipment instance.
        /// </summary>
        public int insId;
        public int level;
        public int wearBy;
        public int exp;
    }

    public class RspPropUse : RspPack
    {
    }

    public class RspPropSyncData : RspPack
    {
        public PropInfo[] allProps;
    }

    public class RspEquipSyncData : RspPack
    {
        public EquipInfo[] allEquips;
    }

    public class RspEquipUpgrade : RspPack
    {
        /// <summary>
        /// A single record, not an array.
        /// </summary>
        public EquipInfo tarEquip;
    }

    public class RspPropSell : RspPack
    {
    }

    public class RspEquipFragComb : RspPack
    {
        /// <summary>
        /// Guid and InsId use the same pair as EquipInfo.guid and insId.
        /// </summary>
        public int Guid;
        public int InsId;
    }
}
