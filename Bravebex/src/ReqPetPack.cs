/*
 * Pet request packets: each constructor tags the pack with the Pet group and its ePetEvent code,
 * and four of the five carry the petID they act on.
 */
using UnityEngine;

public class ReqPetPack
{
	public class ReqPetSyncData : ReqPack
    {
        public ReqPetSyncData()
        {
            SetPacketID(eNetEvent.Pet, (int)ePetEvent.eReqPetSyncData);
        }
    }

    public class ReqPetUpgrade : ReqPack
    {
        public int petID;
        /// <summary>
        /// Byte sent beside petID; it stays 0 unless set.
        /// </summary>
        public byte way;

        public ReqPetUpgrade()
        {
            SetPacketID(eNetEvent.Pet, (int)ePetEvent.eReqPetUpgrade);
        }
    }

    public class ReqPetBuy : ReqPack
    {
        public int petID;

        public ReqPetBuy()
        {
            SetPacketID(eNetEvent.Pet, (int)ePetEvent.eReqPetBuy);
        }
    }

    public class ReqPetActivate : ReqPack
    {
        public int petID;

        public ReqPetActivate()
        {
            SetPacketID(eNetEvent.Pet, (int)ePetEvent.eReqPetActivate);
        }
    }

    public class ReqPetSelect : ReqPack
    {
        public int petID;

        public ReqPetSelect()
        {
            SetPacketID(eNetEvent.Pet, (int)ePetEvent.eReqPetSelect);
        }
    }
}
