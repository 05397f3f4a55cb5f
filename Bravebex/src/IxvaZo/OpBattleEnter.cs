/*
 * Asks the server to start a battle on one field. CanExecute first checks locally that the field
 * still has an entry ticket and that the player holds enough keys. The request carries the field
 * id and the active knight's ability, truncated to int. The reply sets the session's revive
 * chances and revive price, and OnSuccess marks the field as active and removes the keys;
 * OpBattleRevive and OpBattleUpload later read this session state.
 */
using LitJson;
using FendaTix;

namespace IxvaZo
{
    public class OpBattleEnter : QsNetOperation
    {
        private int m_BattleFieldID;

        public OpBattleEnter(int id)
        {
            m_BattleFieldID = id;
            _ModID = 112;
            _ReqID = 20002;
            _RspID = 50002;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return false;
            }
            BattleField field = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID);
            // The ticket check runs before the key check, so a field short on both reports only
            // the time limit.
            if (!BattleUtilities.HasFieldTicket(m_BattleFieldID))
            {
                _ErrCode.SetError(ErrCode.ErrorCode.TimeLimit, field.ProtoID, 2);
                allow = false;
            }
            else if (Player.Ins.Asset.Key.Number < field.KeyRequired)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.ItemNotEnough, ModelDefine_QS.Prop_Key, 1);
                allow = false;
            }
            return allow;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqBattlePack.ReqEnterBattle reqPak = (ReqBattlePack.ReqEnterBattle)base.PrepareRequest();
            reqPak.sceneID = m_BattleFieldID;
            // The cast drops the fractional part of the ability, so 1234.9 is sent as 1234.
            reqPak.Ability = (int)Player.Ins.Asset.ActiveKnight.FinalAbility;
            return reqPak;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspEnterBattle rspPak = (RspBattlePack.RspEnterBattle)pack;
            Player.Ins.Session.ResurgenceChance = rspPak.resurrectNum;
            Player.Ins.Session.ResurgenceCost = rspPak.resurrectDiamond;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            BattleField field = ModelHub.Ins.GetModel<BattleField>(m_BattleFieldID);
            Player.Ins.Session.ActiveField = field;
            // Keys are taken only on success, after the reply arrives, not when the request is
            // sent.
            Player.Ins.Asset.Del(ModelDefine_QS.Prop_Key, field.KeyRequired);
        }

        protected override void MockResponse()
        {
            // The mock always grants 5 revives at a starting price of 20.
            Player.Ins.Session.ResurgenceChance = 5;
            Player.Ins.Session.ResurgenceCost = 20;

            DataSim.MockServer.Ins.EnterBattle(m_BattleFieldID);
        }

    }
}
