using System.Collections.Generic;

namespace DataSim
{
    /// <summary>
    /// 模拟抽奖服务器
    /// The mock server's lotteries: MockServerConf fills each one's candidates and specials from
    /// the lottery tables, and LotteryData's mock responses draw from them and read the free
    /// tickets.
    /// </summary>
    public class MockLotteryServer
    {
        /// <summary>
        /// One candidate: item Id, Cnt of it, and its weight Prob. The mock converts nothing, so
        /// OverrideId and OverrideCnt stay -1.
        /// </summary>
        public class SvLotteryCand
        {
            public int Id;
            public float Prob;
            public int Cnt;
            public int OverrideId = -1;
            public int OverrideCnt = -1;
        }

        public class SvLottery
        {
            public int Id;
            public List<SvLotteryCand> Candidates = new List<SvLotteryCand>();
            public List<SvLotteryCand> Specials = new List<SvLotteryCand>();
            public SvTicket FreeTicket;

            public SvLottery(int id)
            {
                Id = id;
                // Free tickets per day come from the client's lottery table.
                IxvaZo.LotteryData lot = IxvaZo.LotteryHub.Ins.GetById(id);
                FreeTicket = new SvTicket(3, 600, lot != null ? lot.FreeTicketPerDay : 0);
            }

            /// <summary>
            /// cnt draws from the candidates plus bonus draws from the specials. A single draw
            /// uses a free ticket when one is held.
            /// </summary>
            public List<SvLotteryCand> Draw(int cnt, int bonus, out bool isFree)
            {
                isFree = cnt == 1 && FreeTicket.Count > 0;
                if (isFree)
                {
                    FreeTicket.UseTicket();
                }

                List<SvLotteryCand> loots = new List<SvLotteryCand>();
                for (int i = 0; i < cnt; i++)
                {
                    loots.Add(Pick(Candidates));
                }
                for (int i = 0; i < bonus && Specials.Count > 0; i++)
                {
                    loots.Add(Pick(Specials));
                }
                return loots;
            }

            // 按权重随机
            private static SvLotteryCand Pick(List<SvLotteryCand> cands)
            {
                float total = 0;
                for (int i = 0; i < cands.Count; i++)
                {
                    total += cands[i].Prob;
                }
                float r = UnityEngine.Random.Range(0f, total);
                for (int i = 0; i < cands.Count; i++)
                {
                    r -= cands[i].Prob;
                    if (r < 0)
                    {
                        return cands[i];
                    }
                }
                return cands[cands.Count - 1];
            }
        }

        private static readonly MockLotteryServer instance = new MockLotteryServer();
        public static MockLotteryServer Ins { get { return instance; } }

        public Dictionary<int, SvLottery> Lotteries = new Dictionary<int, SvLottery>();

        public void AddLottery(SvLottery lottery)
        {
            Lotteries[lottery.Id] = lottery;
        }

        // 服务器启动: every lottery's free tickets start from the current mock day.
        public void Init()
        {
            foreach (SvLottery lottery in Lotteries.Values)
            {
                lottery.FreeTicket.Init();
            }
        }
    }
}
