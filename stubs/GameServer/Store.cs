// Stands in for the game's server: the mall module (store trades, lottery, VIP gifts, gift codes,
// the diamond query). Prices, limits, rewards and draws come from the client's own tables
// (TradeData, VipLevelInfo, LotteryData, LotteryCandidates). Nothing here is ever paid for with
// real money: a trade whose price is in RMB (10003) is refused, and no receipt is confirmed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public int TotalPay; // diamonds ever recharged: the VIP level follows it
        public readonly HashSet<int> VipGiftsBought = new HashSet<int>();
        public readonly HashSet<string> CodesUsed = new HashSet<string>();
        public readonly Dictionary<int, int[]> Trades = new Dictionary<int, int[]>(); // id -> day, daily, total
        public readonly Dictionary<int, int[]> FreeTickets = new Dictionary<int, int[]>(); // lottery -> day, held, left today, next time

        public int Count(int id)
        {
            int n;
            return id == 10001 ? Coins : id == 10002 ? Diamonds : id == 10004 ? Keys : Props.TryGetValue(id, out n) ? n : 0;
        }

        public void Give(int id, int n)
        {
            if (id == 10001) Coins += n;
            else if (id == 10002) Diamonds += n;
            else if (id == 10004) Keys += n;
            else Props[id] = Count(id) + n;
        }

        // The highest level whose threshold the total recharge reaches.
        public int VipLevel
        {
            get { return Tables.Rows("VipLevelInfo").Where(r => int.Parse(r[1]) <= TotalPay).Select(r => int.Parse(r[0])).DefaultIfEmpty(0).Max(); }
        }

        // The level's threshold becomes the total recharge (the --vip option).
        public void SetVip(int level) { TotalPay = int.Parse(Tables.Row("VipLevelInfo", level)[1]); }

        // One entry a level from 1: 0 not reached, 1 may be bought, 2 bought.
        public int[] VipGifts()
        {
            return Enumerable.Range(1, 10).Select(l => VipGiftsBought.Contains(l) ? 2 : l <= VipLevel ? 1 : 0).ToArray();
        }

        // Today's counters of a trade: day, daily count, total count.
        public int[] Trade(int id)
        {
            int[] t;
            if (!Trades.TryGetValue(id, out t)) Trades[id] = t = new int[3];
            if (t[0] != Game.Today) { t[0] = Game.Today; t[1] = 0; }
            return t;
        }
    }

    public partial class Game
    {
        // Gift codes and their rewards ("id:count,..."), each taken once by a player.
        public readonly Dictionary<string, string> Codes = new Dictionary<string, string>();

        public static int Today { get { return (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400); } }

        // "id:count,id:count" as the tables write rewards (or split by sep); "$" or "" is none.
        public static List<int[]> Rewards(string text, char sep = ',')
        {
            return text.Split(sep).Select(s => s.Split(':')).Where(a => a.Length == 2)
                .Select(a => new[] { int.Parse(a[0]), int.Parse(a[1]) }).ToList();
        }
    }

    public partial class Connection
    {
        static readonly Random s_Random = new Random();

        [Answers(PackDefine.REQ_STORE_SYNCDATA)]
        void SyncTrades(BasePack req, RspPack rsp)
        {
            ((RspMallPack.RspSyncData)rsp).Trades = Tables.Rows("TradeData").Select(r => int.Parse(r[0]))
                .Select(id => new RspMallPack.TradeInfo { Id = id, DailyExeNum = player.Trade(id)[1], TotalExeNum = player.Trade(id)[2] }).ToArray();
        }

        // A trade of the store: its price by today's count, its first-time amount, the VIP level's
        // daily limits for keys, coins and wipe-out cards, as the client counts them.
        [Answers(PackDefine.REQ_BUY_ITEM)]
        void Buy(BasePack req, RspPack rsp)
        {
            int id = ((ReqMallPack.ReqBuyItem)req).tradingID;
            string[] row = Tables.Row("TradeData", id);
            if (row == null || row[7] == "10003") { rsp.state = IxvaZo.QsError.DataConflict; return; }
            int tar = int.Parse(row[4]), src = int.Parse(row[7]), dailyMax = int.Parse(row[10]), limit = int.Parse(row[11]);
            string[] vip = Tables.Row("VipLevelInfo", player.VipLevel);
            if (tar == 10004) { dailyMax = int.Parse(vip[3]); limit = int.Parse(vip[7]); }
            else if (tar == 10001) dailyMax = int.Parse(vip[4]);
            else if (tar == 72001) dailyMax = int.Parse(vip[5]);
            int[] t = player.Trade(id);
            int price = (int)Step(row[8], t[1]);
            int count = row[6] != "-1" && t[2] == 0 ? int.Parse(row[6]) : (int)Step(row[5], t[1]);
            if ((dailyMax != -1 && t[1] >= dailyMax) || (limit != -1 && player.Count(tar) >= limit)) rsp.state = IxvaZo.QsError.DataConflict;
            else if (player.Count(src) < price) rsp.state = IxvaZo.QsError.NotEnoughMoney;
            else
            {
                player.Give(src, -price);
                player.Give(tar, count);
                t[1]++; t[2]++;
            }
            Console.WriteLine("trade " + id + " by player " + player.Id + ": " + (rsp.state == IxvaZo.QsError.Success ? count + " of " + tar + " for " + price + " of " + src : "refused"));
        }

        static float Step(string counts, int n)
        {
            string[] a = counts.Split(':');
            return float.Parse(a[Math.Min(a.Length - 1, n)]);
        }

        // The lottery of a backend id (LotteryData: 6 once, 13 ten times).
        static string[] Lottery(int backend, out bool ten)
        {
            string[] row = Tables.Rows("LotteryData").First(r => r[6] == backend.ToString() || r[13] == backend.ToString());
            ten = row[13] == backend.ToString();
            return row;
        }

        // The player's free tickets of a lottery: one is held at most, FreeTicketPerDay come a day,
        // the next KeyGenInterval seconds after one is used. Returns day, held, left today, next time.
        int[] Tickets(string[] lottery)
        {
            int id = int.Parse(lottery[0]);
            int[] k;
            if (!player.FreeTickets.TryGetValue(id, out k)) player.FreeTickets[id] = k = new int[4];
            if (k[0] != Game.Today) { k[0] = Game.Today; k[2] = int.Parse(lottery[7]); }
            if (k[1] == 0 && k[2] > 0 && Now >= k[3]) { k[1] = 1; k[2]--; }
            return k;
        }

        int NextTicket(int[] k)
        {
            return k[1] > 0 ? int.MaxValue : k[2] == 0 ? (Game.Today + 1) * 86400 - Now : k[3] - Now;
        }

        [Answers(PackDefine.REQ_LOTTERY_INFO)]
        void LotteryInfo(BasePack req, RspPack rsp)
        {
            bool ten;
            int[] k = Tickets(Lottery(((ReqMallPack.ReqLotteryInfo)req).lotteryType, out ten));
            var r = (RspMallPack.RspLotteryInfo)rsp;
            r.numChances = k[1]; r.numLeftTdy = k[2]; r.time = NextTicket(k);
        }

        // Once (free when a ticket is held) or ten times, drawn by weight from the lottery's
        // candidates (LotteryCandidates: 1 backend id, 2 item, 4 weight, 5 count).
        [Answers(PackDefine.REQ_LOTTERY_ITEM)]
        void Draw(BasePack req, RspPack rsp)
        {
            bool ten;
            string[] lottery = Lottery(((ReqMallPack.ReqLotteryItem)req).lotteryType, out ten);
            int[] k = Tickets(lottery);
            var r = (RspMallPack.RspLotteryItem)rsp;
            r.isFree = !ten && k[1] > 0;
            int currency = int.Parse(lottery[ten ? 11 : 4]), cost = r.isFree ? 0 : int.Parse(lottery[ten ? 12 : 5]);
            if (player.Count(currency) < cost) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            player.Give(currency, -cost);
            if (r.isFree) { k[1] = 0; k[3] = Now + int.Parse(lottery[8]); }
            var candidates = Tables.Rows("LotteryCandidates").Where(c => c[1] == lottery[6] || c[1] == lottery[13]).ToList();
            var drawn = Enumerable.Range(0, ten ? 10 : 1).Select(i => Pick(candidates)).ToList();
            r.ids = drawn.Select(c => int.Parse(c[2])).ToArray();
            r.values = drawn.Select(c => int.Parse(c[5])).ToArray();
            for (int i = 0; i < r.ids.Length; i++) player.Give(r.ids[i], r.values[i]);
            r.numChances = k[1]; r.numLeftTdy = k[2]; r.time = NextTicket(k);
            Console.WriteLine("lottery " + lottery[0] + (ten ? " ten times" : r.isFree ? " once, free" : " once") + " by player " + player.Id + ": " + string.Join(",", drawn.Select(c => c[2] + "x" + c[5])));
        }

        static string[] Pick(List<string[]> candidates)
        {
            double x = s_Random.NextDouble() * candidates.Sum(c => double.Parse(c[4]));
            foreach (var c in candidates)
                if ((x -= double.Parse(c[4])) < 0) return c;
            return candidates[candidates.Count - 1];
        }

        // The balance as the server holds it: a recharge shows here only once it is paid, and
        // nothing here confirms a payment.
        [Answers(PackDefine.REQ_QUERY_DIAMOND)]
        void QueryDiamond(BasePack req, RspPack rsp)
        {
            var r = (RspLoginPack.RspQueryDiamond)rsp;
            r.diamond = player.Diamonds; r.vipLevel = player.VipLevel; r.totalPay = player.TotalPay;
            Console.WriteLine("diamond query by player " + player.Id + ": " + player.Diamonds);
        }

        // A VIP level's gift (VipLevelInfo: 15 rewards, 16 price): for a level the player has
        // reached, once, paid in diamonds.
        [Answers(PackDefine.REQ_GET_VIPGIFT)]
        void VipGift(BasePack req, RspPack rsp)
        {
            int level = ((ReqMallPack.ReqGetVipGift)req).vip;
            string[] row = Tables.Row("VipLevelInfo", level);
            int cost = row == null ? 0 : int.Parse(row[16].Split(':').Last());
            if (row == null || level < 1 || level > player.VipLevel || player.VipGiftsBought.Contains(level)) rsp.state = IxvaZo.QsError.DataConflict;
            else if (player.Diamonds < cost) rsp.state = IxvaZo.QsError.NotEnoughMoney;
            else
            {
                var gift = Game.Rewards(row[15]);
                player.Diamonds -= cost;
                player.VipGiftsBought.Add(level);
                var r = (RspMallPack.RspGetVipGift)rsp;
                r.vip = level;
                Give(player, gift, out r.ids, out r.values);
            }
            Console.WriteLine("VIP " + level + " gift for player " + player.Id + (rsp.state == IxvaZo.QsError.Success ? " for " + cost + " diamonds" : ": refused"));
        }

        // ret 2: taken, with its rewards; 1: this player took it already; 0: no such code.
        [Answers(PackDefine.REQ_EXCHANGE_CODE)]
        void ExchangeCode(BasePack req, RspPack rsp)
        {
            string code = ((ReqMallPack.ReqExchangeCode)req).code, rewards;
            var r = (RspMallPack.RspExchangeCode)rsp;
            if (!game.Codes.TryGetValue(code, out rewards)) r.ret = 0;
            else if (!player.CodesUsed.Add(code)) r.ret = 1;
            else
            {
                var gift = Game.Rewards(rewards);
                Give(player, gift, out r.ids, out r.values);
                r.ret = 2;
            }
            Console.WriteLine("gift code " + code + " by player " + player.Id + ": " + r.ret);
        }
    }
}
