/*
 * Sweeps an already cleared battle field a given number of times without playing it. CanExecute
 * checks, in this order, that: the field allows sweeping; its record's BattleState is at least 3;
 * the player holds one sweep card per run; the field's remaining tickets cover all runs; and
 * enough keys remain for every run. The reply gives a total coin gain and treasure drops.
 * OnSuccess credits them, records the runs at three stars with zero score, removes the cards and
 * keys, and updates the per-mode statistics.
 */
using LitJson;
using FendaTix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxvaZo
{
    public class OpBattleWipeout : QsNetOperation
    {
        /// <summary>
        /// Both values are fixed at construction and used for the checks, the request and the
        /// deductions alike.
        /// </summary>
        protected int m_BattleFieldID;
        protected int m_Times;
        public int TotalCoinGain;
        public int[] RspTreasureIds;
        public int[] RspTreasuerCount;
                       
        public OpBattleWipeout(int battleId, int times)
        {
            m_BattleFieldID = battleId;
            m_Times = times;
            _ModID = 112;
            _ReqID = 20005;
            _RspID = 50005;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return false;
            }
            BattleField field = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID);
            FieldRecord fRec = Player.Ins.Records.GetFieldRecord(m_BattleFieldID);
            // A negative ticket count makes the ticket check below pass for any number of runs.
            int ticketCnt = BattleUtilities.GetFieldTicket(m_BattleFieldID);
            if (!field.CanWipeOut)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.NoWipeout, field.ProtoID, 5);
                allow = false;
            }
            else if (fRec.BattleState < 3)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.OnceFirst, field.ProtoID, 3);
                allow = false;
            }
            else if (!Player.Ins.Asset.Exist(ModelDefine_QS.Prop_WipeOutCard, m_Times))
            {
                _ErrCode.SetError(ErrCode.ErrorCode.ItemNotEnough, ModelDefine_QS.Prop_WipeOutCard, 1);
                allow = false;
            }
            else if (ticketCnt >= 0 && ticketCnt < m_Times)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.TimeLimit, field.ProtoID, 2);
                allow = false;
            }
            else if (!Player.Ins.Asset.Exist(ModelDefine_QS.Prop_Key, field.KeyRequired * m_Times))
            {
                _ErrCode.SetError(ErrCode.ErrorCode.ItemNotEnough, ModelDefine_QS.Prop_Key, 1);
                allow = false;
            }
            return allow;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqBattlePack.ReqWipeOut reqPak = (ReqBattlePack.ReqWipeOut)base.PrepareRequest();
            reqPak.SceneID = m_BattleFieldID;
            reqPak.SwipTimes = m_Times;
            reqPak.Ability = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
            return reqPak;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspWipeOut rspPak = (RspBattlePack.RspWipeOut)pack;
            RspTreasureIds = rspPak.TreasureIds;
            RspTreasuerCount = rspPak.TreasureCounts;
            TotalCoinGain = rspPak.Coin;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            Player.Ins.Asset.Add(ModelDefine_QS.Prop_Coin, TotalCoinGain, string.Empty);
            for (int i = 0; i < RspTreasureIds.Length; i++)
            {
                Player.Ins.Asset.Add(RspTreasureIds[i], RspTreasuerCount[i], string.Empty);
            }

            // All runs are recorded in one call as three-star plays with zero score.
            BattleUtilities.UpdateRecords(m_BattleFieldID, ModelDefine_QS.StarLevel_3, m_Times, 0);

            BattleField battle = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID);
            // Cards and keys are removed only after success, using the same expressions CanExecute
            // checked against.
            Player.Ins.Asset.Del(ModelDefine_QS.Prop_WipeOutCard, m_Times);
            Player.Ins.Asset.Del(ModelDefine_QS.Prop_Key, battle.KeyRequired * m_Times);

            // NumPlayed grows by 1 per call, whatever m_Times is. Modes other than easy and hard
            // only log.
            switch (battle.Chapter.Mode.ProtoID)
            {
                case ModelDefine_QS.BattleMode_Easy:
                    Statistics.Ins.NumPlayed.BattleEsy.UpdateValue(1);
                    Statistics.Ins.NumCoins.BattleEsy.UpdateValue(TotalCoinGain);
                    break;
                case ModelDefine_QS.BattleMode_Hard:
                    Statistics.Ins.NumPlayed.BattleHrd.UpdateValue(1);
                    Statistics.Ins.NumCoins.BattleHrd.UpdateValue(TotalCoinGain);
                    break;
                default:
                    DataUtilities.Log("Wipe out data not updated");
                    break;
            }
        }

        protected override void MockResponse()
        {
            base.MockResponse();
            BattleField field = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID);
            // The int overload of Range excludes its upper bound, so the coin gain is 150 to 199.
            TotalCoinGain = UnityEngine.Random.Range(150, 200);
            List<DataSim.MockServer.SvDrop> dropped = DataSim.MockServer.Ins.UploadBattleData
                (field.ProtoID, ModelDefine_QS.StarLevel_3, 0, 0, TotalCoinGain, 100);
            RspTreasureIds = new int[dropped.Count];
            RspTreasuerCount = new int[dropped.Count];
            for (int i = 0; i < dropped.Count; i++)
            {
                RspTreasureIds[i] = dropped[i].Id;
                RspTreasuerCount[i] = dropped[i].Cnt;
            }
            // The simulated server is charged KeyRequired once.
            DataSim.MockServer.Ins.DecKey(ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID).KeyRequired);
        }

    }

}
