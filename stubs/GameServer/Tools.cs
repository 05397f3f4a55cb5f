// Stands in for the game's server: what the tools ask besides the game's own requests (the
// keyboard client's use of a key), and what the login tells of the device (its graphics and
// benchmark score).
namespace GameServer
{
    public partial class PlayerState
    {
        public string Gpu; // the last login's graphics device, with the benchmark's score after its last '-'
    }

    public partial class Game
    {
        public PlayerState Find(System.Func<PlayerState, bool> which) { lock (players) return System.Linq.Enumerable.FirstOrDefault(players, which); }
    }

    public partial class Connection
    {
        [Answers(PackDefine.REQ_USE_KEY)]
        void UseKey(BasePack req, RspPack rsp)
        {
            int num = ((ReqRolePack.ReqUseKey)req).num;
            if (player.Keys < num) rsp.state = IxvaZo.QsError.NotEnoughMoney;
            else player.Keys -= num;
            var r = (RspRolePack.RspUseKey)rsp;
            r.curKey = (byte)player.Keys; r.keyTime = KeyTime(player);
            System.Console.WriteLine("use " + num + " key by player " + player.Id + ": " + player.Keys + " left");
        }
    }
}
