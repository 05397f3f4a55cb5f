// Stands in for the game's server: the knights and pets a player holds, bought, activated by soul
// stone, levelled and starred up at the costs of the tables the client reads (KnightModel and
// PetModel, with each one's level and star tables).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        // A knight or pet held: level and star 0-based, as the client holds them; a knight's gem and
        // equipment slots (KnightModel.NumGemSlot, NumEquipSlot), -1 where empty.
        public class Hero
        {
            public int Level, Star;
            public int[] Gems = Empty(4), Equips = Empty(5), EquipIns = Empty(5);
            static int[] Empty(int n) { return Enumerable.Repeat(-1, n).ToArray(); }
        }

        public Dictionary<int, Hero> Knights = new Dictionary<int, Hero> { { Game.Knight, new Hero() } };
        public Dictionary<int, Hero> Pets = new Dictionary<int, Hero>();
        public int ActiveKnight = Game.Knight, ActivePet; // 0: no pet

        // Takes count of an item (10001 coins, 10002 diamonds, else a prop) when the player holds that many.
        public bool Pay(int id, int count)
        {
            if (Count(id) < count) return false;
            Give(id, -count);
            return true;
        }
    }

    public partial class Connection
    {
        // Where a base row holds: level max, star max, coin price, diamond price, soul stones to enable, soul stone id.
        static readonly int[] KnightCols = { 13, 14, 15, 16, 17, 22 }, PetCols = { 14, 15, 16, 17, 18, 19 };

        [Answers(PackDefine.REQ_KNIGHT_SYNCDATA)]
        void KnightSync(BasePack req, RspPack rsp)
        {
            var r = (RspKnightPack.RspKnightSyncData)rsp;
            r.listInfo = player.Knights.Select(kv => new RspKnightPack.KnightInfo { id = kv.Key, level = kv.Value.Level + 1,
                starLv = (byte)(kv.Value.Star + 1), embed = kv.Value.Gems, equipId = kv.Value.Equips, equipInsId = kv.Value.EquipIns }).ToArray();
            r.activeId = player.ActiveKnight;
        }

        [Answers(PackDefine.REQ_PET_SYNCDATA)]
        void PetSync(BasePack req, RspPack rsp)
        {
            var r = (RspPetPack.RspPetSyncData)rsp;
            r.listInfo = player.Pets.Select(kv => new RspPetPack.PetInfo { id = kv.Key, level = kv.Value.Level + 1, starLv = (byte)(kv.Value.Star + 1) }).ToArray();
            r.activeId = player.ActivePet;
        }

        [Answers(PackDefine.REQ_KNIGHT_UPGRADE)]
        void KnightUpgrade(BasePack req, RspPack rsp)
        {
            var q = (ReqKnightPack.ReqKnightUpgrade)req;
            rsp.state = Upgrade("Knight", KnightCols, player.Knights, q.knightID, q.way == 1);
        }

        [Answers(PackDefine.REQ_PET_UPGRADE)]
        void PetUpgrade(BasePack req, RspPack rsp)
        {
            var q = (ReqPetPack.ReqPetUpgrade)req;
            rsp.state = Upgrade("Pet", PetCols, player.Pets, q.petID, q.way == 1);
        }

        [Answers(PackDefine.REQ_KNIGHT_BUY, PackDefine.REQ_KNIGHT_ACTIVATE)]
        void KnightEnable(BasePack req, RspPack rsp)
        {
            var buy = req as ReqKnightPack.ReqKnightBuy;
            rsp.state = Enable("Knight", KnightCols, player.Knights, buy != null ? buy.knightID : ((ReqKnightPack.ReqKnightActivate)req).knightID, buy == null);
        }

        [Answers(PackDefine.REQ_PET_BUY, PackDefine.REQ_PET_ACTIVATE)]
        void PetEnable(BasePack req, RspPack rsp)
        {
            var buy = req as ReqPetPack.ReqPetBuy;
            rsp.state = Enable("Pet", PetCols, player.Pets, buy != null ? buy.petID : ((ReqPetPack.ReqPetActivate)req).petID, buy == null);
        }

        [Answers(PackDefine.REQ_KNIGHT_SELECT)]
        void KnightSelect(BasePack req, RspPack rsp)
        {
            int id = ((ReqKnightPack.ReqKnightSelect)req).knightID;
            if (player.Knights.ContainsKey(id)) player.ActiveKnight = id;
            else rsp.state = IxvaZo.QsError.DataConflict;
        }

        [Answers(PackDefine.REQ_PET_SELECT)]
        void PetSelect(BasePack req, RspPack rsp)
        {
            int id = ((ReqPetPack.ReqPetSelect)req).petID; // 0: the pet rests
            if (id == 0 || player.Pets.ContainsKey(id)) player.ActivePet = id;
            else rsp.state = IxvaZo.QsError.DataConflict;
        }

        // A level up pays the cost in the level table's row of the current level (columns 13, 14);
        // a star up pays the star table's count (column 2) of the soul stone.
        byte Upgrade(string kind, int[] cols, Dictionary<int, PlayerState.Hero> held, int id, bool star)
        {
            PlayerState.Hero h;
            string[] model = Tables.Row(kind + "Model", id);
            if (model == null || !held.TryGetValue(id, out h)) return IxvaZo.QsError.DataConflict;
            int at = star ? h.Star : h.Level;
            if (at + 1 >= int.Parse(model[cols[star ? 1 : 0]])) return IxvaZo.QsError.DataConflict;
            string[] row = Tables.Rows(kind + (star ? "Star_" : "Level_") + id)[at];
            if (!(star ? player.Pay(int.Parse(model[cols[5]]), int.Parse(row[2])) : player.Pay(int.Parse(row[13]), int.Parse(row[14]))))
                return IxvaZo.QsError.NotEnoughMoney;
            if (star) h.Star++; else h.Level++;
            return IxvaZo.QsError.Success;
        }

        // Buying pays the coin price, else the diamond price; activating pays the soul stones.
        byte Enable(string kind, int[] cols, Dictionary<int, PlayerState.Hero> held, int id, bool bySoulStone)
        {
            string[] model = Tables.Row(kind + "Model", id);
            if (model == null || held.ContainsKey(id)) return IxvaZo.QsError.DataConflict;
            int coins = int.Parse(model[cols[2]]), diamonds = int.Parse(model[cols[3]]), stones = int.Parse(model[cols[4]]);
            bool paid = bySoulStone ? stones != -1 && player.Pay(int.Parse(model[cols[5]]), stones)
                : coins != -1 ? player.Pay(10001, coins) : diamonds != -1 && player.Pay(10002, diamonds);
            if (!paid) return IxvaZo.QsError.NotEnoughMoney;
            held[id] = new PlayerState.Hero();
            return IxvaZo.QsError.Success;
        }
    }
}
