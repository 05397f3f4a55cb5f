/*
 * Pulls the player's battle progress from the server and writes it into the local records. Each
 * chapter entry updates one chapter record (chest mask, plays today, last timestamp). Each battle
 * entry updates one field record (star level, plays today). The mock path rebuilds the same
 * records from the simulated server for every configured field and chapter, using a zero chest
 * mask and a -1 timestamp for chapters.
 */
using LitJson;
using FendaTix;
using DataSim;
using UnityEngine;

namespace IxvaZo
{
    public class OpBattleSync : QsSyncOperation
    {
        public OpBattleSync(bool checkData)
            : base(checkData)
        {
            _ModID = ModelDefine_QS.Module_BattleModule;
            _ReqID = Game_Server_cs.ReqBattleSyncData;
            _RspID = Game_Server_cs.RspBattleSyncData;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspBattleSyncData rspPak = (RspBattlePack.RspBattleSyncData)pack;
            // chapters may be absent and is skipped when null, but battles below is read without a
            // null check.
            if (rspPak.chapters != null)
            {
                for (int i = 0; i < rspPak.chapters.Length; i++)
                {
                    RspBattlePack.ChapterInfo cInfo = rspPak.chapters[i];
                    Player.Ins.Records.UpdateChapterRecord(cInfo.chapterID, cInfo.chestOpenMask, cInfo.numPlayedTdy, cInfo.lastTimeStamp);
                }
            }
            for (int i = 0; i < rspPak.battles.Length; i++)
            {
                RspBattlePack.BattleInfo bInfo = rspPak.battles[i];
                Player.Ins.Records.UpdateFieldRecord(bInfo.sceneID, bInfo.starLv, bInfo.numPlayedTdy);
            }
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
        }

        protected override void MockResponse()
        {
            foreach (BattleField field in ModelHub.Ins.GetModels<BattleField>())
            {
                DataSim.MockServer.SvBFieldRecord fRec = MockServer.Ins.GetBattleFieldRec(field.ProtoID);
                Player.Ins.Records.UpdateFieldRecord(field.ProtoID, fRec.BattleState, fRec.NumWinTdy);
            }
            foreach (BattleChapter chapter in ModelHub.Ins.GetModels<BattleChapter>())
            {
                DataSim.MockServer.SvBChapterRecord cRec = MockServer.Ins.GetBattleChapterRec(chapter.ProtoID);
                Player.Ins.Records.UpdateChapterRecord(chapter.ProtoID, 0, cRec.NumWinTdy, -1);
            }
        }
    }
}
