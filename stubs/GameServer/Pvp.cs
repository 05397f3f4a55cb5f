// Stands in for the game's server: the PvP arena (25001-25005), an asynchronous score match. Matching
// takes a while, so its reply is held back and a cancel in the meantime drops it; a match, in the
// arena's open hours (PvpArena), takes the ticket or else the fee and draws an opponent: another
// player with a stored score (the endless best), or, with none, one of the game's own fake social
// players (DataSim.MockServer.FakeSocialInfo) with a score drawn as the client's offline server
// draws it. The run's upload settles the match against that score; a run not uploaded in time counts
// as scoring nothing. Reading a settled result gives the arena's win reward to a winner.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public List<RspPvpPack.Record> PvpRecords = new List<RspPvpPack.Record>();
    }

    public partial class Game
    {
        public static int ClockOffset; // seconds the server's clock runs ahead of the machine's (the --clock option)
    }

    public partial class Connection
    {
        // As the client's offline server: a match is found after a while; a run has ten minutes.
        const double MatchSeconds = 2;
        const int RunSeconds = 600;

        // Replies held back until their time, and what is done when it comes.
        class Held
        {
            public RspPack Rsp;
            public DateTime Due;
            public Action Then;
        }

        readonly List<Held> held = new List<Held>();

        bool Holds(RspPack rsp) { return held.Any(h => h.Rsp == rsp); }

        List<QsEvent> DueReplies()
        {
            lock (game)
            {
                List<Held> due = held.Where(h => h.Due <= DateTime.UtcNow).ToList();
                held.RemoveAll(due.Contains);
                foreach (Held h in due) h.Then();
                return due.Select(h => (QsEvent)h.Rsp).ToList();
            }
        }

        // Open hours ("HH:MM-HH:MM", or "$" all day) of the server's clock (UTC).
        static bool Open(string[] arena)
        {
            if (arena[8].Trim() == "$") return true;
            string[] hours = arena[8].Split('-');
            TimeSpan now = TimeSpan.FromSeconds(Now % 86400);
            return TimeSpan.Parse(hours[0]) <= now && now < TimeSpan.Parse(hours[1]);
        }

        // PvpArena 5 ticket, 6 fee ("id:count" or "$"): the ticket when held, else the fee, or null when neither can be paid.
        int[] Entry(string[] arena)
        {
            List<int[]> ticket = Game.Rewards(arena[5]), fee = Game.Rewards(arena[6]);
            if (ticket.Count > 0 && player.Count(ticket[0][0]) >= ticket[0][1]) return ticket[0];
            return player.Count(fee[0][0]) >= fee[0][1] ? fee[0] : null;
        }

        [Answers(PackDefine.REQ_PVP_MATCH)]
        void Match(BasePack req, RspPack rsp)
        {
            var m = (ReqPvpPack.ReqMatch)req;
            string[] arena = Tables.Row("PvpArena", m.ArenaId);
            if (arena == null || !Open(arena)) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            if (Entry(arena) == null) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            held.Add(new Held { Rsp = rsp, Due = DateTime.UtcNow.AddSeconds(MatchSeconds), Then = () => Matched(arena, m, (RspPvpPack.RspMatch)rsp) });
        }

        void Matched(string[] arena, ReqPvpPack.ReqMatch m, RspPvpPack.RspMatch r)
        {
            int[] pay = Entry(arena);
            player.Give(pay[0], -pay[1]);
            var rec = new RspPvpPack.Record { RecordId = player.PvpRecords.Count + 1, TimeStamp = Now, ArenaId = m.ArenaId, MyPortraitId = player.Pic, MyAbility = m.Ability,
                MyKnightId = player.ActiveKnight, MyPetId = player.ActivePet == 0 ? -1 : player.ActivePet, MyScoreGain = m.ScoreGain, MyVipLevel = player.VipLevel,
                OppoAbility = (int)(m.Ability * (0.8 + 0.4 * s_Random.NextDouble())), OppoScoreGain = m.ScoreGain, OppoPortraitUrl = "" };
            List<PlayerState> rivals = game.Ranking(player).Where(p => p != player && p.BestScore > 0).ToList();
            if (rivals.Count > 0)
            {
                PlayerState o = rivals[s_Random.Next(rivals.Count)];
                rec.OppoNickName = o.Name; rec.OppoScore = o.BestScore; rec.OppoKnightId = o.ActiveKnight; rec.OppoPetId = o.ActivePet == 0 ? -1 : o.ActivePet;
                rec.OppoVipLevel = o.VipLevel;
            }
            else
            {
                string[,] fake = DataSim.MockServer.Ins.FakeSocialInfo;
                int i = s_Random.Next(fake.GetLength(0));
                List<string[]> knights = Tables.Rows("KnightModel"), pets = Tables.Rows("PetModel");
                rec.OppoNickName = fake[i, 0].Trim(); rec.OppoPortraitUrl = fake[i, 1]; rec.OppoScore = s_Random.Next(100, 1000);
                rec.OppoKnightId = int.Parse(knights[s_Random.Next(knights.Count)][0]); rec.OppoPetId = int.Parse(pets[s_Random.Next(pets.Count)][0]);
            }
            player.PvpRecords.Add(rec);
            r.Result = 1;
            r.Rec = rec;
            Console.WriteLine("pvp match " + rec.RecordId + " in " + m.ArenaId + " for " + pay[1] + " of " + pay[0] + ": " + rec.OppoNickName + " (" + rec.OppoScore + ")");
        }

        // A match still being made is dropped.
        [Answers(PackDefine.REQ_PVP_MATCH_CANCEL)]
        void MatchCancel(BasePack req, RspPack rsp)
        {
            ((RspPvpPack.RspMatchCancel)rsp).Result = held.RemoveAll(h => h.Rsp is RspPvpPack.RspMatch) > 0 ? 1 : 0;
            Console.WriteLine("pvp match cancelled");
        }

        // An arena's run: it settles the last match in progress whose arena plays that field.
        void Settle(int field, int score)
        {
            RspPvpPack.Record rec = player.PvpRecords.LastOrDefault(x => x.State == 0 && Tables.Row("PvpArena", x.ArenaId)[9] == field.ToString());
            if (rec != null) Settle(rec, score);
        }

        void Settle(RspPvpPack.Record rec, int score)
        {
            rec.MyScore = score;
            rec.Result = Math.Sign(score - rec.OppoScore);
            rec.State = 1;
            rec.TimeStamp = Now;
            Console.WriteLine("pvp match " + rec.RecordId + ": " + score + " against " + rec.OppoScore);
        }

        // The player's records, a run out of time settled with no score.
        RspPvpPack.Record[] Records()
        {
            foreach (RspPvpPack.Record rec in player.PvpRecords.Where(x => x.State == 0 && Now > x.TimeStamp + RunSeconds).ToList())
                Settle(rec, 0);
            return player.PvpRecords.ToArray();
        }

        [Answers(PackDefine.REQ_PVP_SYNCRECORD)]
        void SyncRecords(BasePack req, RspPack rsp)
        {
            ((RspPvpPack.RspSyncRecords)rsp).Records = Records();
        }

        [Answers(PackDefine.REQ_PVP_QUERYRESULT)]
        void QueryResult(BasePack req, RspPack rsp)
        {
            int id = ((ReqPvpPack.ReqQueryResult)req).RecordId;
            RspPvpPack.Record rec = Records().FirstOrDefault(x => x.RecordId == id);
            if (rec == null) rsp.state = IxvaZo.QsError.DataConflict;
            else ((RspPvpPack.RspQueryResult)rsp).Rec = rec;
        }

        // A settled result read: a win gives the arena's reward (PvpArena 7).
        [Answers(PackDefine.REQ_PVP_RECEIVEAWARDS)]
        void MarkAsRead(BasePack req, RspPack rsp)
        {
            int id = ((ReqPvpPack.ReqReceiveAwards)req).RecordId;
            RspPvpPack.Record rec = player.PvpRecords.FirstOrDefault(x => x.RecordId == id);
            if (rec == null || rec.State != 1) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            rec.State = 2;
            if (rec.Result == 1)
                foreach (int[] reward in Game.Rewards(Tables.Row("PvpArena", rec.ArenaId)[7])) player.Give(reward[0], reward[1]);
            Console.WriteLine("pvp match " + id + " read" + (rec.Result == 1 ? ", reward taken" : ""));
        }
    }
}
