/*
 * Claims an activity's reward by sending the activity id to the server. When the reply comes back,
 * the returned items are credited to the player's assets and also collected into m_Rewards for
 * display. For an activity of the Collect type, the items it requires are then removed from the
 * assets. MockResponse instead sets retCode and m_Rewards to a single fixed entry and credits it
 * directly, with no Collect deduction.
 */
using LitJson;
using FendaTix;
using System.Collections.Generic;

namespace IxvaZo
{
    public class OpActivityClaim : QsNetOperation
    {
        /// <summary>
        /// Stays null until a reply with a nonzero ret, or the mock, fills it.
        /// </summary>
        public List<LotteryRewardPage.RewardInfo> m_Rewards;
        public int retCode;
        private int activityID;

        public OpActivityClaim(int _activityID)
        {
            _ModID = 108;
            _ReqID = 16012;
            _RspID = 46012;

            activityID = _activityID;
        }
        protected override ReqPack PrepareRequest()
        {
            ReqMallPack.ReqActivityClaim reqPak = (ReqMallPack.ReqActivityClaim)base.PrepareRequest();
            reqPak.activityID = activityID;
            return reqPak;
        }
        protected override void ProcessResponse(RspPack pack)
        {
            base.ProcessResponse(pack);
            RspMallPack.RspActivityClaim rspPak = (RspMallPack.RspActivityClaim)pack;
            retCode = rspPak.ret;
            // Rewards are applied only when ret is nonzero. With 0, nothing changes and m_Rewards
            // keeps its previous value. The mock reports 1, which takes the same branch.
            if (rspPak.ret != 0)
            {
                m_Rewards = new List<LotteryRewardPage.RewardInfo>();
                // ids and values are read as parallel arrays, so values must be at least as long
                // as ids or the index throws.
                for (int i = 0; i < rspPak.ids.Length; i++)
                {
                    int modelId = rspPak.ids[i];
                    int count = rspPak.values[i];
                    Player.Ins.Asset.Add(modelId, count);


                    LotteryRewardPage.RewardInfo rew = new LotteryRewardPage.RewardInfo();
                    rew.RewardID = modelId;
                    rew.RewardParam = count;
                    m_Rewards.Add(rew);
                }
                // CollectModels and CollectCounts are paired by index. Each required count is
                // deleted after the rewards have been added.
                ActivityData.ActivityDesc activity = ActivityData.Ins.activityDesc[activityID];
                if (activity.type == ActivityData.ActivityType.Collect)
                {
                    for (int i = 0; i < activity.CollectModels.Count; i++)
                    {
                        int id = activity.CollectModels[i];
                        int count = activity.CollectCounts[i];
                        Player.Ins.Asset.Del(id, count);
                    }
                }
            }
        }

        protected override void MockResponse()
        {
            retCode = 1;
            m_Rewards = new List<LotteryRewardPage.RewardInfo>();
            LotteryRewardPage.RewardInfo rew = new LotteryRewardPage.RewardInfo();
            rew.RewardID = 10002;
            rew.RewardParam = 100;
            m_Rewards.Add(rew);

            Player.Ins.Asset.Add(rew.RewardID, rew.RewardParam);
        }
    }
}
