/*
 * PvP request packets: each constructor tags the pack with the Pvp group and its ePvpEvent code.
 */
using UnityEngine;

public class ReqPvpPack
{
    public class ReqMatch : ReqPack
    {
        public float ScoreGain;
        /// <summary>
        /// -1 is sent when the caller sets no arena or ability.
        /// </summary>
        public int ArenaId = -1;
        public int Ability = -1;

        public ReqMatch()
        {
            SetPacketID(eNetEvent.Pvp, (int)ePvpEvent.eReqMatch);
        }
    }

    public class ReqMatchCancel : ReqPack
    {
        /// <summary>
        /// Defaults to -1 in the same way as ReqMatch.ArenaId.
        /// </summary>
        public int ArenaId = -1;

        public ReqMatchCancel()
        {
            SetPacketID(eNetEvent.Pvp, (int)ePvpEvent.eReqMatchCancel);
        }
    }

    public class ReqSyncRecords : ReqPack
    {
        public ReqSyncRecords()
        {
            SetPacketID(eNetEvent.Pvp, (int)ePvpEvent.eReqSyncRecords);
        }
    }

    public class ReqQueryResult : ReqPack
    {
        public int RecordId;

        public ReqQueryResult()
        {
            SetPacketID(eNetEvent.Pvp, (int)ePvpEvent.eReqQueryResult);
        }
    }

    public class ReqReceiveAwards : ReqPack
    {
        public int RecordId;

        public ReqReceiveAwards()
        {
            SetPacketID(eNetEvent.Pvp, (int)ePvpEvent.eReqReceiveAwards);
        }
    }
}
