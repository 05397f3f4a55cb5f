/*
 * Buys a revive with diamonds during the active battle. CanExecute requires a remaining revive
 * chance and enough diamonds for the session's current price; the request names the active field.
 * ProcessResponse saves the price being paid in m_CurrentCost before replacing the session price
 * with the server's next one. OnSuccess then deducts that saved price and uses up one chance.
 */
using LitJson;
using FendaTix;

namespace IxvaZo
{
    public class OpBattleRevive : QsNetOperation
    {
        private int m_CurrentCost;
        public OpBattleRevive()
        {
            _ModID = 112;
            _ReqID = 20003;
            _RspID = 50003;
        }

        public override bool CanExecute()
        {
            bool allow = base.CanExecute();
            if (!allow)
            {
                return false;
            }
            if (Player.Ins.Session.ResurgenceChance <= 0)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.MaxAttempt, ModelDefine_QS.MsgId_Max_Revive, ErrCode.ModuleMessageCenter);
                allow = false;
            }
            else if (Player.Ins.Asset.Diamond.Number < Player.Ins.Session.ResurgenceCost)
            {
                _ErrCode.SetError(ErrCode.ErrorCode.ItemNotEnough, ModelDefine_QS.Prop_Diamond, 1);
                allow = false;
            }
            return allow;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqBattlePack.ReqBattleResurrect reqPak = (ReqBattlePack.ReqBattleResurrect)base.PrepareRequest();
            // ActiveField is read without a null check, so a battle must already be active in the
            // session.
            reqPak.sceneID = Player.Ins.Session.ActiveField.ProtoID;
            return reqPak;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspBattlePack.RspBattleResurrect rspPak = (RspBattlePack.RspBattleResurrect)pack;
            // The old price must be captured before it is overwritten. That is what lets OnSuccess
            // charge the price that was checked, not the next one.
            m_CurrentCost = Player.Ins.Session.ResurgenceCost;
            Player.Ins.Session.ResurgenceCost = rspPak.resurrectDiamond;
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            Player.Ins.Asset.Del(ModelDefine_QS.Prop_Diamond,m_CurrentCost, "Battle revive");
            Player.Ins.Session.ResurgenceChance--;
        }
        protected override void MockResponse()
        {
            m_CurrentCost = Player.Ins.Session.ResurgenceCost;
            // Example: a revive at price 20 is charged 20, and the next revive then costs 40.
            Player.Ins.Session.ResurgenceCost += 20;
        }

    }

}
