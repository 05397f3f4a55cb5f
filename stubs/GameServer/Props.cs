// Stands in for the game's server: the equipment a player holds (each piece its own instance, with
// level and experience), what the knights wear in their equipment and gem slots, upgrading, selling
// and combining, at the costs and experience of the tables the client reads (EquipModel with the grow
// table EquipLevel, GemModel, ComPropModel). Gems and fragments are counted props.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        // An equipment piece: its model, instance id, level (0-based, as the client holds it) and experience.
        public class Equip
        {
            public int Id, Ins, Level, Exp;
        }

        public List<Equip> Equips = new List<Equip>();

        public Equip AddEquip(int id)
        {
            var e = new Equip { Id = id, Ins = Equips.Select(x => x.Ins).DefaultIfEmpty(0).Max() + 1 };
            Equips.Add(e);
            return e;
        }

        public Equip FindEquip(int id, int ins) { return Equips.Find(e => e.Id == id && e.Ins == ins); }

        // The knight wearing it, or -1.
        public int WearBy(Equip e)
        {
            return Knights.Where(k => Enumerable.Range(0, k.Value.Equips.Length).Any(s => k.Value.Equips[s] == e.Id && k.Value.EquipIns[s] == e.Ins))
                .Select(k => k.Key).DefaultIfEmpty(-1).First();
        }
    }

    public partial class Connection
    {
        // EquipModel columns: 14 sources, 15/16 recycle base exp/coin, 17 slot, 18 level max, 24/25 exp/coin ratio, 26/27 discounts.
        static float Number(string cell) { return float.Parse(cell, CultureInfo.InvariantCulture); }

        // The grow table's cost at a level (1 exp, 2 coin), times the equipment's ratio (as the client, its whole part); past the table, 0.
        static int LevelCost(string[] model, int level, int col)
        {
            var grow = Tables.Rows("EquipLevel");
            return (level < grow.Count ? int.Parse(grow[level][col]) : 0) * (int)Number(model[col == 1 ? 24 : 25]);
        }

        // What recycling gives back: the experience (or coins) spent on its levels, discounted, plus the base.
        static int Recycle(string[] model, PlayerState.Equip e, bool coin)
        {
            int total = coin ? 0 : e.Exp;
            for (int i = 0; i < e.Level; i++) total += LevelCost(model, i, coin ? 2 : 1);
            return (int)Math.Round(total * Number(model[coin ? 27 : 26])) + int.Parse(model[coin ? 16 : 15]);
        }

        static List<int[]> Sources(string text)
        {
            return text == "$" ? new List<int[]>() : text.Split(':').Select(s => s.Split(',').Select(int.Parse).ToArray()).ToList();
        }

        [Answers(PackDefine.REQ_EQUIP_SYNCDATA)]
        void EquipSync(BasePack req, RspPack rsp)
        {
            ((RspPropPack.RspEquipSyncData)rsp).allEquips = player.Equips.Select(Info).ToArray();
        }

        RspPropPack.EquipInfo Info(PlayerState.Equip e)
        {
            return new RspPropPack.EquipInfo { guid = e.Id, insId = e.Ins, level = e.Level + 1, exp = e.Exp, wearBy = player.WearBy(e) };
        }

        // A knight's gem slots as the client sends them: gems taken out go back to the bag, gems put
        // in come from it, each only in a slot of its kind.
        [Answers(PackDefine.REQ_KNIGHT_SYNC_GEMS)]
        void SyncGems(BasePack req, RspPack rsp)
        {
            var q = (ReqKnightPack.ReqKnightSyncGems)req;
            PlayerState.Hero h;
            if (!player.Knights.TryGetValue(q.knightID, out h) || q.Slots.Length != h.Gems.Length) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            var bag = new Dictionary<int, int>();
            for (int s = 0; s < h.Gems.Length; s++)
            {
                if (h.Gems[s] == q.Slots[s]) continue;
                string[] gem = q.Slots[s] == -1 ? null : Tables.Row("GemModel", q.Slots[s]);
                if (q.Slots[s] != -1 && (gem == null || int.Parse(gem[19]) != s)) { rsp.state = IxvaZo.QsError.DataConflict; return; }
                if (h.Gems[s] != -1) bag[h.Gems[s]] = (bag.ContainsKey(h.Gems[s]) ? bag[h.Gems[s]] : 0) + 1;
                if (q.Slots[s] != -1) bag[q.Slots[s]] = (bag.ContainsKey(q.Slots[s]) ? bag[q.Slots[s]] : 0) - 1;
            }
            if (bag.Any(kv => player.Count(kv.Key) + kv.Value < 0)) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            foreach (var kv in bag) player.Give(kv.Key, kv.Value);
            q.Slots.CopyTo(h.Gems, 0);
        }

        // A knight's equipment slots: each piece one the player holds, of that slot, worn by no other knight.
        [Answers(PackDefine.REQ_KNIGHT_SYNC_EQUIPS)]
        void SyncEquips(BasePack req, RspPack rsp)
        {
            var q = (ReqKnightPack.ReqKnightSyncEquips)req;
            PlayerState.Hero h;
            if (!player.Knights.TryGetValue(q.knightID, out h) || q.SlotModelIds.Length != h.Equips.Length) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            for (int s = 0; s < h.Equips.Length; s++)
            {
                if (q.SlotModelIds[s] == -1) continue;
                PlayerState.Equip e = player.FindEquip(q.SlotModelIds[s], q.SlotInsIds[s]);
                int wearer = e == null ? -1 : player.WearBy(e);
                if (e == null || int.Parse(Tables.Row("EquipModel", e.Id)[17]) != s || (wearer != -1 && wearer != q.knightID))
                {
                    rsp.state = IxvaZo.QsError.DataConflict;
                    return;
                }
            }
            q.SlotModelIds.CopyTo(h.Equips, 0);
            q.SlotInsIds.CopyTo(h.EquipIns, 0);
        }

        // Pays the coins of the target's level, takes the sources (pieces worn by no one) and adds
        // their recycled experience, levelling up as the grow table gives, up to the level max.
        [Answers(PackDefine.REQ_EQUIP_UPGRADE)]
        void EquipUpgrade(BasePack req, RspPack rsp)
        {
            var q = (ReqPropPack.ReqEquipUpgrade)req;
            PlayerState.Equip target = player.FindEquip(q.TargetModelId, q.TargetInsId);
            var pieces = q.SourceModelId.Select((id, i) => player.FindEquip(id, q.SourceParam[i])).Distinct().ToList();
            string[] model = target == null ? null : Tables.Row("EquipModel", target.Id);
            int levelMax = model == null ? 0 : int.Parse(model[18]);
            if (model == null || pieces.Count == 0 || pieces.Count < q.SourceModelId.Length || target.Level >= levelMax - 1
                || pieces.Any(e => e == null || e == target || player.WearBy(e) != -1))
            {
                rsp.state = IxvaZo.QsError.DataConflict;
                return;
            }
            if (!player.Pay(10001, LevelCost(model, target.Level, 2))) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            int exp = target.Exp + pieces.Sum(e => Recycle(Tables.Row("EquipModel", e.Id), e, false));
            player.Equips.RemoveAll(pieces.Contains);
            while (target.Level < levelMax - 1 && exp >= LevelCost(model, target.Level, 1)) exp -= LevelCost(model, target.Level++, 1);
            target.Exp = target.Level < levelMax - 1 ? exp : 0;
            ((RspPropPack.RspEquipUpgrade)rsp).tarEquip = Info(target);
            Console.WriteLine("equip " + target.Id + "#" + target.Ins + " of player " + player.Id + " upgraded to level " + (target.Level + 1) + ", exp " + target.Exp);
        }

        // A piece worn by no one sells for its recycled coins.
        [Answers(PackDefine.REQ_PROP_SELL)]
        void Sell(BasePack req, RspPack rsp)
        {
            var q = (ReqPropPack.ReqPropSell)req;
            PlayerState.Equip e = player.FindEquip(q.TargetModelId, q.TargetInsId);
            if (e == null || player.WearBy(e) != -1) { rsp.state = IxvaZo.QsError.DataConflict; return; }
            int price = Recycle(Tables.Row("EquipModel", e.Id), e, true);
            player.Equips.Remove(e);
            player.Coins += price;
            Console.WriteLine("equip " + e.Id + "#" + e.Ins + " sold by player " + player.Id + " for " + price);
        }

        // Pays a target's sources (its table's CompSources) when the player holds them all.
        bool PaySources(string[] target, int col)
        {
            if (target == null) return false;
            var sources = Sources(target[col]);
            if (sources.Count == 0 || sources.Any(s => player.Count(s[0]) < s[1])) return false;
            foreach (var s in sources) player.Give(s[0], -s[1]);
            return true;
        }

        [Answers(PackDefine.REQ_EQUIPFRAG_COMB)]
        void EquipCombine(BasePack req, RspPack rsp)
        {
            int id = ((ReqPropPack.ReqEquipFragComb)req).TargetModelId;
            if (!PaySources(Tables.Row("EquipModel", id), 14)) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            PlayerState.Equip e = player.AddEquip(id);
            var r = (RspPropPack.RspEquipFragComb)rsp;
            r.Guid = e.Id; r.InsId = e.Ins;
            Console.WriteLine("equip " + id + "#" + e.Ins + " combined by player " + player.Id);
        }

        [Answers(PackDefine.REQ_GEM_UPGRADE)]
        void GemCombine(BasePack req, RspPack rsp)
        {
            int id = ((ReqGemPack.ReqGemUpgrade)req).gemID;
            if (!PaySources(Tables.Row("GemModel", id), 14)) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            player.Give(id, 1);
            Console.WriteLine("gem " + id + " combined by player " + player.Id);
        }
    }
}
