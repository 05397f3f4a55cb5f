/*
 * Opens one star-reward chest of a battle chapter, identified by chapter id and chest index.
 * CanExecute refuses if the chapter record's star total is below that chest's requirement, or if
 * the chest is already marked opened. The request sends the index narrowed to a byte. The reply,
 * or MockResponse (which generates drops from the chest's configured reward lists), fills the
 * parallel reward arrays; OnSuccess credits them and then marks the chest opened locally.
 */
using LitJson;
using FendaTix;
using System.Collections.Generic;

namespace IxvaZo
{
    public class OpBattleOpenChest : QsNetOperation
    {
        private readonly int m_ChapterId;
        private readonly int m_Index;

        public int[] m_RewardIds;
        public int[] m_RewardParams;

        public OpBattleOpenChest(int chapterId, int index)
        {
            m_ChapterId = chapterId;
            m_Index = index;
            _ModID = 112;
            _ReqID = 20006;
            _RspID = 50006;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return false;
            }
            ChapterRecord cRec = Player.Ins.Records.GetChapterRecord(m_ChapterId);
            BattleChapter chapter = ModelHub.Ins.GetModel<BattleChapter>(m_ChapterId);
            // Example: a chest needing 15 stars fails here when 12 stars are collected. The star
            // check runs before the already-opened check.
            if (cRec.TotalStarCnt < chapter.Chests[m_Index].StarReq)
            {
                Result.SetError(ErrCode.ErrorCode.ScoreNotEnough, m_ChapterId, ErrCode.ModuleBreakEgg);
                return false;
            }
            if (cRec.IsChestOpened(m_Index))
            {
                Result.SetError(ErrCode.ErrorCode.AlreadyClaimed, m_ChapterId, ErrCode.ModuleBreakEgg);
                return false;
            }
            return true;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqBattlePack.ReqChapterBox reqPak = (ReqBattlePack.ReqChapterBox)base.PrepareRequest();
            reqPak.ChapterID = m_ChapterId;
            // The index must fit in 0 to 255 for the byte cast to keep it unchanged.
            reqPak.boxLv = (byte)m_Index;
            return reqPak;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspChapterBox rspPak = (RspBattlePack.RspChapterBox)pack;
            m_RewardIds = rspPak.TreasureIds;
            m_RewardParams = rspPak.TreasureCounts;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            // from is reassigned on each pass: only diamond rewards carry a source label, and
            // every other reward gets an empty string.
            string from = string.Empty;
            // m_RewardParams must be at least as long as m_RewardIds, since both are indexed by i.
            for (int i = 0; i < m_RewardIds.Length; i++)
            {
                from = m_RewardIds[i] == ModelDefine_QS.Prop_Diamond ? "Open battle chest" : string.Empty;
                Player.Ins.Asset.Add(m_RewardIds[i], m_RewardParams[i], from);
            }
            ChapterRecord cRec = Player.Ins.Records.GetChapterRecord(m_ChapterId);
            // The opened mark is set only after every reward has been added, so an exception
            // during Add leaves the chest unmarked.
            cRec.MarkChestAsOpened(m_Index);
        }

        protected override void MockResponse()
        {
            BattleChapter chapter = ModelHub.Ins.GetModel<BattleChapter>(m_ChapterId);
            List<int> rspIds = new List<int>();
            List<int> rspCount = new List<int>();
            // Each configured reward id and parameter pair goes through the mock server, which
            // returns the id and count actually dropped.
            for (int i = 0; i < chapter.Chests[m_Index].RewardIds.Length; i++)
            {
                DataSim.MockServer.SvDrop gotProp = DataSim.MockServer.Ins.GenerateGameProp(chapter.Chests[m_Index].RewardIds[i],
                    chapter.Chests[m_Index].RewardParams[i]);
                rspIds.Add(gotProp.Id);
                rspCount.Add(gotProp.Cnt);
            }
            m_RewardIds = rspIds.ToArray();
            m_RewardParams = rspCount.ToArray();
        }
    }

}
