/*
 * Holds one PK record: its id, timestamp, arena, result and a list of rounds that starts empty.
 */
using System.Collections.Generic;

namespace IxvaZo
{
    public class PKRecord
    {
        public int RecordId;
        public int TimeStamp;
        public int ArenaId;
        public int Result;
        public List<PKRound> rounds = new List<PKRound>();

        public PKRecord()
        {
        }

        public void Assign(RspPvpPack.Record r)
        {
        }
    }
}
