// Stands in for the game's server: endless mode and its ranking. A random endless prop (16004) is one
// of the random bag's props (EndlessPropModel, bag index 0), which it replaces, for the trade's price
// (TradeData); a run uses its props up (15002); a run's score becomes the player's best if higher,
// ranked among the players who hold one (22001: the top and the places around the player), and its
// upload (20004) tells the places risen and the player overtaken.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public int BestScore; // endless mode's best
    }

    public partial class Game
    {
        public const int EndlessMode = 100003, PvpMode = 100005;

        // A player who holds a name and a best score and never signs in here (the --ranked option).
        public PlayerState AddRanked(string name, int score)
        {
            lock (players)
            {
                PlayerState p = NewPlayer(null);
                p.Name = name;
                p.BestScore = score;
                return p;
            }
        }

        // The players with a score, and this one: the best first, the earlier player first on a tie.
        public List<PlayerState> Ranking(PlayerState me)
        {
            lock (players) return players.Where(p => p.Name != null && (p.BestScore > 0 || p == me)).OrderByDescending(p => p.BestScore).ThenBy(p => p.Id).ToList();
        }
    }

    public partial class Connection
    {
        const int TopPlaces = 10, PlacesAround = 2;

        static RspRankPack.RankInfo RankInfo(PlayerState p, int rank)
        {
            return new RspRankPack.RankInfo { roleID = p.Id, name = p.Name, pic = 0, score = p.BestScore, knightID = p.ActiveKnight,
                petID = p.ActivePet, rank = rank, vipLevel = p.VipLevel };
        }

        // The mode of a field (BattleField 4: its chapter; BattleChapter 4: its mode).
        static int ModeOf(int field)
        {
            return Cell(Chapter(Field(field)), 4);
        }

        [Answers(PackDefine.REQ_RANK_SYNCDATA)]
        void RankSync(BasePack req, RspPack rsp)
        {
            List<PlayerState> ranking = game.Ranking(player);
            int me = ranking.IndexOf(player), first = Math.Max(0, me - PlacesAround);
            var r = (RspRankPack.RspRankSyncData)rsp;
            r.topInfo = ranking.Take(TopPlaces).Select((p, i) => RankInfo(p, i + 1)).ToArray();
            r.aroundInfo = ranking.Skip(first).Take(2 * PlacesAround + 1).Select((p, i) => RankInfo(p, first + i + 1)).ToArray();
        }

        // After a run's upload: an endless run's score ranks the player, an arena run's settles its match.
        void Uploaded(ReqBattlePack.ReqUploadGameData up, RspBattlePack.RspUploadGameData r)
        {
            int mode = ModeOf(up.SceneID);
            if (mode == Game.PvpMode) Settle(up.SceneID, up.Score);
            if (mode != Game.EndlessMode || up.Score <= player.BestScore) return;
            int before = game.Ranking(player).IndexOf(player);
            player.BestScore = up.Score;
            List<PlayerState> ranking = game.Ranking(player);
            int now = ranking.IndexOf(player);
            if (now < before)
            {
                r.rankOffset = before - now;
                r.newRank = now + 1;
                r.OverTaken = RankInfo(ranking[now + 1], now + 2);
            }
            Console.WriteLine("endless best " + up.Score + ": rank " + (now + 1) + (now < before ? ", overtook " + ranking[now + 1].Name : ""));
        }

        [Answers(PackDefine.REQ_RANDOM_PROP)]
        void RandomProp(BasePack req, RspPack rsp)
        {
            int id = ((ReqMallPack.ReqRandomProp)req).tradingID;
            string[] trade = Tables.Row("TradeData", id);
            if (trade == null || trade[4] != "71000") { rsp.state = IxvaZo.QsError.DataConflict; return; }
            int src = int.Parse(trade[7]), price = (int)Step(trade[8], player.Trade(id)[1]);
            if (player.Count(src) < price) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            List<int> bag = Tables.Rows("EndlessPropModel").Where(row => row[12] == "0").Select(row => int.Parse(row[0])).ToList();
            int prop = bag[s_Random.Next(bag.Count)];
            player.Give(src, -price);
            foreach (int b in bag) player.Props.Remove(b); // the random bag holds one prop
            player.Give(prop, 1);
            ((RspMallPack.RspRandomProp)rsp).propID = prop;
            Console.WriteLine("random prop " + prop + " for " + price + " of " + src);
        }

        // The props a run used, one each.
        [Answers(PackDefine.REQ_PROP_USE)]
        void UseProps(BasePack req, RspPack rsp)
        {
            int[] used = ((ReqPropPack.ReqPropUse)req).PropIDs ?? new int[0];
            if (used.Any(id => player.Count(id) < used.Count(x => x == id))) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            foreach (int id in used) player.Give(id, -1);
            Console.WriteLine("props used: " + string.Join(",", used));
        }
    }
}
