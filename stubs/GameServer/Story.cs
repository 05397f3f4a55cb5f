// Stands in for the game's server: the guides a player has finished (statistics sync 21001 sends
// them as the client's bit set, a guide done 21002 keeps one).
using System;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public const int GuideCount = 1024; // the client's Statistics.GUIDE_NUM
        public sbyte[] Guides = new sbyte[GuideCount / 8];

        public bool GuideDone(int index) { return (Guides[index / 8] & (1 << (index % 8))) != 0; }

        // A player who has played before has been through every guide.
        public void AllGuidesDone() { Guides = Enumerable.Repeat((sbyte)-1, GuideCount / 8).ToArray(); }
    }

    public partial class Connection
    {
        [Answers(PackDefine.REQ_STATIS_SYNCDATA)]
        void Statistics(BasePack req, RspPack rsp)
        {
            ((RspStatisPack.RspStatisSyncData)rsp).GuideCompleted = (sbyte[])player.Guides.Clone();
        }

        [Answers(PackDefine.REQ_STATIS_GUIDE_DONE)]
        void GuideDone(BasePack req, RspPack rsp)
        {
            int index = ((ReqStatisPack.ReqStatisGuideDone)req).guideIndex;
            if (index < 0 || index >= PlayerState.GuideCount) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            player.Guides[index / 8] |= (sbyte)(1 << (index % 8));
            Console.WriteLine("guide " + index + " done");
        }
    }
}
