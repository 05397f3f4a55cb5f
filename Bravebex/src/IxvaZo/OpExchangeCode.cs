/*
 * Redeems an exchange code: the code string is sent (module 108, ids 16009/46009) and the server's
 * return code is stored in retCode. Only when that code is 2 are the returned id/value pairs
 * granted to the player's assets and collected into m_Rewards for display. MockResponse fakes such
 * a success with one fixed reward.
 */
using UnityEngine;
using IxvaZo;
using System.Collections.Generic;

namespace IxvaZo
{
    public class OpExchangeCode : QsNetOperation
    {
        private string code;
        /// <summary>
        /// Stays null unless a response with ret 2 arrived or the mock ran.
        /// </summary>
        public List<LotteryRewardPage.RewardInfo> m_Rewards;
        public int retCode;

        public OpExchangeCode(string _code)
        {
            _ModID = 108;
            _ReqID = 16009;
            _RspID = 46009;

            code = _code;
        }

        protected override ReqPack PrepareRequest()
        {
            ReqMallPack.ReqExchangeCode stReq = (ReqMallPack.ReqExchangeCode)base.PrepareRequest();
            stReq.code = code;
            return stReq;
        }

        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            
            RspMallPack.RspExchangeCode stRsp = (RspMallPack.RspExchangeCode)pack;
            retCode = stRsp.ret;
            // Any other ret value leaves assets and m_Rewards untouched; callers read retCode to
            // tell the cases apart.
            if (stRsp.ret == 2)
            {
                m_Rewards = new List<LotteryRewardPage.RewardInfo>();
                // ids and values are parallel arrays, so values must be at least as long as ids.
                for (int i = 0; i < stRsp.ids.Length; ++i)
                {
                    int id = stRsp.ids[i];
                    int val = stRsp.values[i];

                    // Assets are granted here in ProcessResponse, not in OnSuccess.
                    Player.Ins.Asset.Add(id, val);

                    LotteryRewardPage.RewardInfo info = new LotteryRewardPage.RewardInfo();
                    info.RewardID = id;
                    info.RewardParam = val;
                    m_Rewards.Add(info);
                }
            }
        }

        protected override void MockResponse()
        {
            retCode = 2;
            m_Rewards = new List<LotteryRewardPage.RewardInfo>();
            LotteryRewardPage.RewardInfo info = new LotteryRewardPage.RewardInfo();
            info.RewardID = 10002;
            info.RewardParam = 100;
            m_Rewards.Add(info);
            Player.Ins.Asset.Add(info.RewardID, info.RewardParam);
        }
    }
}
