// Stands in for the game's server: the player's name, portrait and keys. Keys come back one per
// interval (the client's PlayerOptions table) by the server's clock up to the maximum of the player's
// VIP level (VipLevelInfo's MaxKey, as the game's KeyIncMaxLimit reads it); a
// rename costs what that table says; a generated name is drawn from the client's name table.
using System;
using System.IO;
using System.Linq;

namespace GameServer
{
    public partial class PlayerState
    {
        public int Pic = 1;
        public long NextKeyAt; // the server time of the next key; 0 while the keys are full

        public int MaxKeys { get { return int.Parse(Tables.Row("VipLevelInfo", VipLevel)[7]); } }

        // Gives the keys due by now; returns the seconds to the next key, int.MaxValue when full
        // (the keyTime that the client's KeyData reads).
        public int RegenerateKeys(long now)
        {
            int max = MaxKeys, interval = Game.KeyInterval > 0 ? Game.KeyInterval : Game.Option(2);
            if (Keys < max && NextKeyAt == 0) NextKeyAt = now + interval;
            for (; Keys < max && now >= NextKeyAt; NextKeyAt += interval) Keys++;
            if (Keys >= max) NextKeyAt = 0;
            return Keys >= max ? int.MaxValue : (int)(NextKeyAt - now);
        }
    }

    public partial class Game
    {
        public static int KeyInterval; // seconds; 0: PlayerOptions' KeyIncInterval
        static readonly Random s_Random = new Random();

        // PlayerOptions' one row: 1 KeyIncMaxLimit, 2 KeyIncInterval, 3 RenameCost "id:count".
        public static int Option(int column) { return int.Parse(Tables.Row("PlayerOptions", 1)[column]); }

        public bool Held(string name) { lock (players) return players.Any(x => x.Name == name); }

        // Prefix, middle and suffix, each drawn from the name table as NameDataConf reads it (four
        // header entries, then three parts a row); one no player holds, where one is found.
        public string GenerateName()
        {
            string[] parts = File.ReadAllText(Path.Combine(Tables.Folder, "..", "Text", "NameData.txt"))
                .Split(new[] { "\r\n", "\n", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            int rows = (parts.Length - 4) / 3;
            string name = null;
            for (int i = 0; i < 20 && (name == null || Held(name)); i++)
                name = parts[4 + 3 * s_Random.Next(rows)] + parts[5 + 3 * s_Random.Next(rows)] + parts[6 + 3 * s_Random.Next(rows)];
            return name;
        }
    }

    public partial class Connection
    {
        // RetCode 0: renamed, the cost paid; 1: another player holds the name.
        [Answers(PackDefine.REQ_ROLE_RENAME)]
        void Rename(BasePack req, RspPack rsp)
        {
            string[] cost = Tables.Row("PlayerOptions", 1)[3].Split(':');
            int id = int.Parse(cost[0]), count = int.Parse(cost[1]);
            if (player.Count(id) < count) { rsp.state = IxvaZo.QsError.NotEnoughMoney; return; }
            string name = ((ReqRolePack.ReqRoleRename)req).name;
            byte ret = game.Register(player, name);
            ((RspRolePack.RspRoleRename)rsp).retCode = ret;
            if (ret == 0) player.Give(id, -count);
            Console.WriteLine("rename " + name + (ret == 0 ? " taken" : " refused: held by another player"));
        }

        [Answers(PackDefine.REQ_ROLE_REICON)]
        void Reicon(BasePack req, RspPack rsp) { player.Pic = ((ReqRolePack.ReqRoleReicon)req).iconIndex; }

        [Answers(PackDefine.REQ_ROLE_GENNAME)]
        void GenName(BasePack req, RspPack rsp) { ((RspRolePack.RspRoleGenName)rsp).Name = game.GenerateName(); }
    }
}
