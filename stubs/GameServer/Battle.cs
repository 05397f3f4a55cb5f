// Stands in for the game's server: the campaign's answers (battle sync 20001, enter 20002, revive
// 20003, upload 20004, sweep 20005), from the battle tables the client reads. Plays are counted per
// day, as the client counts them (a won run, or each sweep).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public Dictionary<int, int> FieldPlays = new Dictionary<int, int>(), ChapterPlays = new Dictionary<int, int>();
        public Dictionary<int, int> ChapterLastPlay = new Dictionary<int, int>();
        public Dictionary<int, int> DropFails = new Dictionary<int, int>(); // field * 100 + drop group: runs without that drop
        public DateTime PlayDay = DateTime.UtcNow.Date;
        public int BattleField, Revives, ReviveCost;

        // The plays of today (a new day starts them again).
        public void NewDay()
        {
            if (PlayDay == DateTime.UtcNow.Date) return;
            PlayDay = DateTime.UtcNow.Date;
            FieldPlays.Clear(); ChapterPlays.Clear();
        }
    }

    public partial class Connection
    {
        // As the client's offline server (DataSim.MockServer) sets them: five revives a run, the
        // first for 20 diamonds, each later one 20 more.
        const int ReviveChances = 5, FirstReviveCost = 20, ReviveCostStep = 20;

        static int Cell(string[] row, int column) { return int.Parse(row[column]); }

        // The field's row (BattleField: 4 chapter, 12 keys, 13 plays a day, 14 sweep, 15 drops) and its chapter's (6 plays a day).
        static string[] Field(int id) { return Tables.Row("BattleField", id); }
        static string[] Chapter(string[] field) { return Tables.Row("BattleChapter", Cell(field, 4)); }

        // Plays left today: -1 without a limit; the smaller of the field's and the chapter's limits.
        int PlaysLeft(string[] field)
        {
            player.NewDay();
            int f = Cell(field, 13), c = Cell(Chapter(field), 6), fp, cp;
            player.FieldPlays.TryGetValue(Cell(field, 0), out fp);
            player.ChapterPlays.TryGetValue(Cell(field, 4), out cp);
            if (f == -1 && c == -1) return -1;
            if (f == -1) return c - cp;
            return c == -1 ? f - fp : Math.Min(f - fp, c - cp);
        }

        void Played(string[] field, int times)
        {
            int id = Cell(field, 0), chapter = Cell(field, 4), n;
            player.FieldPlays[id] = (player.FieldPlays.TryGetValue(id, out n) ? n : 0) + times;
            player.ChapterPlays[chapter] = (player.ChapterPlays.TryGetValue(chapter, out n) ? n : 0) + times;
            player.ChapterLastPlay[chapter] = Now;
        }

        // The field's drops, one draw a group ("id:count:percent[:gain on each run without it]|...").
        List<KeyValuePair<int, int>> Drops(string[] field)
        {
            var got = new List<KeyValuePair<int, int>>();
            string text = field[15].Trim();
            if (text == "$") return got;
            string[] groups = text.Split(',');
            for (int g = 0; g < groups.Length; g++)
            {
                int key = Cell(field, 0) * 100 + g, fails, roll = s_Random.Next(100);
                player.DropFails.TryGetValue(key, out fails);
                bool dropped = false;
                foreach (string candidate in groups[g].Split('|'))
                {
                    int[] c = candidate.Split(':').Select(int.Parse).ToArray();
                    int chance = c[2] + fails * (c.Length > 3 ? c[3] : 0);
                    if (chance > roll) { got.Add(new KeyValuePair<int, int>(c[0], c[1])); dropped = true; break; }
                    roll -= c[2];
                }
                player.DropFails[key] = dropped ? 0 : fails + 1;
            }
            return got;
        }

        [Answers(PackDefine.REQ_BATTLE_SYNCDATA)]
        void BattleSync(BasePack req, RspPack rsp)
        {
            player.NewDay();
            var r = (RspBattlePack.RspBattleSyncData)rsp;
            r.battles = player.FieldStars.Keys.Union(player.FieldPlays.Keys).Select(id =>
            {
                byte stars; int plays;
                player.FieldStars.TryGetValue(id, out stars);
                player.FieldPlays.TryGetValue(id, out plays);
                return new RspBattlePack.BattleInfo { sceneID = id, starLv = stars, numPlayedTdy = (byte)plays };
            }).ToArray();
            r.chapters = player.ChapterPlays.Select(kv => new RspBattlePack.ChapterInfo {
                chapterID = kv.Key, numPlayedTdy = (byte)kv.Value, lastTimeStamp = player.ChapterLastPlay[kv.Key] }).ToArray();
        }

        [Answers(PackDefine.REQ_ENTER_BATTLE)]
        void EnterBattle(BasePack req, RspPack rsp)
        {
            string[] field = Field(((ReqBattlePack.ReqEnterBattle)req).sceneID);
            if (field == null) { rsp.state = IxvaZo.QsError.DataConflict; return; } // no such field
            int keys = Cell(field, 12);
            if (PlaysLeft(field) == 0 || CoolingDown(field)) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            if (player.Keys < keys) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            player.Keys -= keys;
            player.BattleField = Cell(field, 0);
            player.Revives = ReviveChances;
            player.ReviveCost = FirstReviveCost;
            var r = (RspBattlePack.RspEnterBattle)rsp;
            r.resurrectNum = (byte)player.Revives;
            r.resurrectDiamond = player.ReviveCost;
            Console.WriteLine("battle " + player.BattleField + ": " + keys + " keys, " + player.Keys + " left");
        }

        [Answers(PackDefine.REQ_BATTLE_RESURRECT)]
        void Revive(BasePack req, RspPack rsp)
        {
            if (((ReqBattlePack.ReqBattleResurrect)req).sceneID != player.BattleField || player.Revives <= 0) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            if (player.Diamonds < player.ReviveCost) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            player.Diamonds -= player.ReviveCost;
            player.Revives--;
            player.ReviveCost += ReviveCostStep;
            ((RspBattlePack.RspBattleResurrect)rsp).resurrectDiamond = player.ReviveCost;
            Console.WriteLine("revive: " + player.Diamonds + " diamonds left");
        }

        [Answers(PackDefine.REQ_UPLOAD_GAMEDATA)]
        void Upload(BasePack req, RspPack rsp)
        {
            var up = (ReqBattlePack.ReqUploadGameData)req;
            if (up.SceneID != player.BattleField) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            player.BattleField = 0;
            string[] field = Field(up.SceneID);
            byte old;
            player.FieldStars.TryGetValue(up.SceneID, out old);
            player.FieldStars[up.SceneID] = (byte)Math.Max(old, up.Stars);
            player.Coins += up.Coin;
            player.Diamonds += up.DiamondPicked;
            var drops = up.Stars > 0 ? Drops(field) : new List<KeyValuePair<int, int>>();
            drops.AddRange((up.ChestsPicked ?? new int[0]).Where(id => Tables.Row("ComPropModel", id) != null).Select(id => new KeyValuePair<int, int>(id, 1))); // a chest picked up holds its prop
            if (up.Stars > 0) Played(field, 1);
            foreach (var d in drops) player.Give(d.Key, d.Value);
            var r = (RspBattlePack.RspUploadGameData)rsp;
            r.TreasureIds = drops.Select(d => d.Key).ToArray();
            r.TreasureCounts = drops.Select(d => d.Value).ToArray();
            Uploaded(up, r);
            Console.WriteLine("upload " + up.SceneID + ": " + up.Stars + " stars, " + up.Coin + " coins, drops " + string.Join(",", drops.Select(d => d.Key + ":" + d.Value)));
        }

        [Answers(PackDefine.REQ_BATTLE_WIPEOUT)]
        void WipeOut(BasePack req, RspPack rsp)
        {
            var w = (ReqBattlePack.ReqWipeOut)req;
            string[] field = Field(w.SceneID);
            byte stars;
            int cards, left = PlaysLeft(field), keys = Cell(field, 12) * w.SwipTimes;
            player.FieldStars.TryGetValue(w.SceneID, out stars);
            player.Props.TryGetValue(IxvaZo.ModelDefine_QS.Prop_WipeOutCard, out cards);
            if (Cell(field, 14) != 1 || stars < 3 || w.SwipTimes < 1 || (left >= 0 && left < w.SwipTimes)) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            if (cards < w.SwipTimes || player.Keys < keys) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            player.Props[IxvaZo.ModelDefine_QS.Prop_WipeOutCard] = cards - w.SwipTimes;
            player.Keys -= keys;
            var drops = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < w.SwipTimes; i++) drops.AddRange(Drops(field));
            Played(field, w.SwipTimes);
            var r = (RspBattlePack.RspWipeOut)rsp;
            r.Coin = drops.Where(d => d.Key == 10001).Sum(d => d.Value);
            drops.RemoveAll(d => d.Key == 10001);
            player.Coins += r.Coin;
            foreach (var d in drops) player.Give(d.Key, d.Value);
            r.TreasureIds = drops.Select(d => d.Key).ToArray();
            r.TreasureCounts = drops.Select(d => d.Value).ToArray();
            Console.WriteLine("sweep " + w.SceneID + " x" + w.SwipTimes + ": " + r.Coin + " coins, drops " + string.Join(",", drops.Select(d => d.Key + ":" + d.Value)));
        }
    }
}
