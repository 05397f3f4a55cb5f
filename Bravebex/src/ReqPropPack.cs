/*
 * Prop and equipment request packets: each constructor tags the pack with the Prop group and its
 * ePropEvent code, and the fields name the items involved by model ID, instance ID or both.
 */
using UnityEngine;

public class ReqPropPack
{
	public class ReqPropSyncData : ReqPack
    {
        public ReqPropSyncData()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqPropSyncData);
        }
    }

    public class ReqPropUse : ReqPack
    {
        public int ID;
        /// <summary>
        /// Array sent beside ID; it is null unless assigned.
        /// </summary>
        public int[] PropIDs;

        public ReqPropUse()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqPropUse);
        }
    }

    public class ReqEquipSyncData : ReqPack
    {
        public ReqEquipSyncData()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqEquipSyncData);
        }
    }

    public class ReqEquipUpgrade : ReqPack
    {
        public int TargetModelId;
        public int TargetInsId;
        /// <summary>
        /// SourceParam is a second array sent beside this one, and both are null unless assigned.
        /// </summary>
        public int[] SourceModelId;
        public int[] SourceParam;

        public ReqEquipUpgrade()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqEquipUpgrade);
        }
    }

    public class ReqPropSell : ReqPack
    {
        /// <summary>
        /// A sale names its target by both model ID and instance ID, the same way the upgrade
        /// target is named.
        /// </summary>
        public int TargetModelId;
        public int TargetInsId;

        public ReqPropSell()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqPropSell);
        }
    }

    public class ReqEquipFragComb : ReqPack
    {
        public int TargetModelId;

        public ReqEquipFragComb()
        {
            SetPacketID(eNetEvent.Prop, (int)ePropEvent.eReqEquipFragComb);
        }
    }
}
