// Stands in for the game's bundle server and game server: this is the game server's side.
// Each request the game's decoder hands over gets the reply type that the game's pack map holds
// for its command + 30000, state Success, answered from the player's state kept in memory.
// Requests with nothing to read back get that reply with empty lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GameServer
{
    // What the server keeps of a player, within the data tables' limits.
    public partial class PlayerState
    {
        public int Id;
        public string OpenId;
        public string Name; // null until registered
        public int Coins = 500, Diamonds = 50, Keys = 10;
        public Dictionary<int, byte> FieldStars = new Dictionary<int, byte>();
        public Dictionary<int, int> Props = new Dictionary<int, int>();
    }

    public partial class Game
    {
        public const int FirstField = 101001, Knight = 20001;
        readonly List<PlayerState> players = new List<PlayerState>();
        PlayerState returning; // bound to the next unknown login

        // A player who holds a name and never logs in here (so a new player can be refused it).
        public void AddTaken(string name)
        {
            lock (players) NewPlayer(null).Name = name;
        }

        public PlayerState AddReturning(string name, int coins, int diamonds, int keys)
        {
            lock (players)
            {
                returning = NewPlayer(null);
                returning.Name = name; returning.Coins = coins; returning.Diamonds = diamonds; returning.Keys = keys;
                returning.FieldStars[FirstField] = 3;
                returning.AllGuidesDone();
                return returning;
            }
        }

        PlayerState NewPlayer(string openId)
        {
            var p = new PlayerState { Id = 10000 + players.Count + 1, OpenId = openId };
            players.Add(p);
            return p;
        }

        // The player of a login: by the OpenID in auth (or the device id), else the returning one, else new.
        public PlayerState Login(string openId, out bool isNew)
        {
            lock (players)
            {
                PlayerState p = players.FirstOrDefault(x => x.OpenId == openId);
                if (p == null && returning != null) { p = returning; p.OpenId = openId; returning = null; }
                if (p == null) p = NewPlayer(openId);
                isNew = p.Name == null;
                return p;
            }
        }

        // RegisterBox reads retCode: 0 taken, 1 the name is another player's.
        public byte Register(PlayerState p, string name)
        {
            lock (players)
            {
                if (players.Any(x => x != p && x.Name == name)) return 1;
                p.Name = name;
                return 0;
            }
        }
    }

    // Marks a method of Connection as the answer to the requests of these commands: it reads the
    // request and fills the reply (whose state is Success unless it says otherwise).
    [AttributeUsage(AttributeTargets.Method)]
    public class AnswersAttribute : Attribute
    {
        public readonly int[] Cmds;
        public AnswersAttribute(params int[] cmds) { Cmds = cmds; }
    }

    // One TCP connection: the INetOperator the game's decoder reports packs to.
    public partial class Connection : INetOperator
    {
        static readonly Dictionary<int, MethodInfo> s_Answers = typeof(Connection)
            .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .SelectMany(m => m.GetCustomAttributes<AnswersAttribute>().SelectMany(a => a.Cmds).Select(c => new KeyValuePair<int, MethodInfo>(c, m)))
            .ToDictionary(kv => kv.Key, kv => kv.Value);

        static readonly PackObjectMap map = MakeMap();
        readonly Game game;
        readonly List<QsEvent> replies = new List<QsEvent>();
        PlayerState player;

        public Connection(Game game) { this.game = game; }

        static PackObjectMap MakeMap()
        {
            var m = new PackObjectMap();
            m.InitSystemEvent();
            m.InitUserPack();
            return m;
        }

        public List<QsEvent> TakeReplies()
        {
            var r = new List<QsEvent>(replies);
            replies.Clear();
            r.AddRange(DueReplies());
            return r;
        }

        public Type GetPackType(int packID) { return map.GetPackObject(packID); }
        public Type GetPackType(int module, int cmd) { return map.GetPackObject(module, cmd); }

        public void RecvPack(QsEvent pack)
        {
            if (pack is QsSystemEvent.HeartBeat)
            {
                var beat = (QsSystemEvent.HeartBeat)pack;
                var echo = new QsSystemEvent.HeartBeat { pingTime = beat.pingTime, packNo = beat.packNo };
                echo.SetPacketID(QsEventType.SYSTEM_EVENT, QsEventType.RSP_HEART_BEAT);
                replies.Add(echo);
                return;
            }
            int module = pack.GetModelType(), cmd = pack.GetPackCmd();
            Type type = map.GetPackObject(module, cmd + 30000);
            if (type == null) { Console.WriteLine("no reply type for " + module + "/" + cmd); return; }
            var rsp = (RspPack)Activator.CreateInstance(type);
            Fill(rsp);
            rsp.SetPacketID(module, cmd + 30000);
            rsp.packNo = pack.packNo;
            rsp.state = IxvaZo.QsError.Success;
            lock (game) Answer((BasePack)pack, rsp);
            rsp.playerID = player != null ? player.Id : 0;
            if (!Holds(rsp)) replies.Add(rsp);
        }

        // Null lists become empty and null records blank, so the client reads no null.
        static void Fill(object o)
        {
            foreach (FieldInfo f in o.GetType().GetFields())
            {
                if (f.GetValue(o) != null || f.FieldType == typeof(string)) continue;
                if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsClass) { object v = Activator.CreateInstance(f.FieldType); Fill(v); f.SetValue(o, v); }
            }
        }

        static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Game.ClockOffset; } }

        void Answer(BasePack req, RspPack rsp)
        {
            PlayerState p = player;
            if (p != null) p.RegenerateKeys(Now); // the keys due by the server's clock
            else if (req.GetPackCmd() != PackDefine.REQ_USER_LOGIN) { rsp.state = IxvaZo.QsError.KickOut; return; } // no player before a login
            switch (req.GetPackCmd())
            {
                case PackDefine.REQ_APPSTORE_PAY: // a receipt is never confirmed: nothing is paid
                    rsp.state = IxvaZo.QsError.DataConflict;
                    break;
                case PackDefine.REQ_USER_LOGIN:
                {
                    var login = (ReqLoginPack.ReqUserLogin)req;
                    string openId = OpenId(login.auth) ?? login.deviceID;
                    bool isNew;
                    player = game.Login(openId, out isNew);
                    var r = (RspLoginPack.RspUserLogin)rsp;
                    r.retCode = (byte)RspLoginPack.ELoginState.eLoginOk;
                    r.isNewUser = isNew;
                    r.roleName = player.Name ?? "";
                    r.svr_name = "1";
                    r.serverTime = Now;
                    player.Gpu = login.gpu;
                    Console.WriteLine("login " + openId + " -> player " + player.Id + (isNew ? " (new)" : " " + player.Name) + ", gpu " + login.gpu);
                    break;
                }
                case PackDefine.REQ_REGISTER:
                {
                    string name = ((ReqLoginPack.ReqRegister)req).name;
                    byte ret = game.Register(p, name);
                    ((RspLoginPack.RspRegister)rsp).retCode = ret;
                    Console.WriteLine("register " + name + (ret == 0 ? " taken" : " refused: held by another player"));
                    break;
                }
                case PackDefine.REQ_ROLE_INFO:
                {
                    var r = (RspRolePack.RspRoleInfo)rsp;
                    r.roleName = p.Name; r.pic = p.Pic;
                    r.gold = p.Coins; r.diamond = p.Diamonds;
                    r.curKey = (byte)p.Keys; r.maxKey = (byte)p.MaxKeys;
                    r.keyTime = KeyTime(p);
                    r.refreshTime = Now + 86400;
                    r.totalPay = p.TotalPay; r.vipLevel = p.VipLevel; r.vipGift = p.VipGifts();
                    break;
                }
                case PackDefine.REQ_REFRESH_KEY:
                {
                    var r = (RspRolePack.RspRefreshKey)rsp;
                    r.curKey = (byte)p.Keys; r.keyTime = KeyTime(p);
                    break;
                }
                case PackDefine.REQ_PROP_SYNCDATA:
                    ((RspPropPack.RspPropSyncData)rsp).allProps = p.Props
                        .Select(kv => new RspPropPack.PropInfo { id = kv.Key, num = kv.Value }).ToArray();
                    break;
                default:
                    MethodInfo answer;
                    if (s_Answers.TryGetValue(req.GetPackCmd(), out answer))
                        try { answer.Invoke(this, new object[] { req, rsp }); }
                        catch (TargetInvocationException e) { throw e.InnerException; }
                    break;
            }
        }

        static int KeyTime(PlayerState p) { return p.RegenerateKeys(Now); }

        // auth is "OpenID=<id>&Name=...": the id, spaces trimmed.
        static string OpenId(string auth)
        {
            foreach (string part in (auth ?? "").Split('&'))
                if (part.StartsWith("OpenID=")) { string id = part.Substring(7).Trim(); return id.Length > 0 ? id : null; }
            return null;
        }

        public bool Startup(QsNetConfig config) { return true; }
        public void Running() { }
        public void Shutdown() { }
        public void RegisterHandle(INetHandle handle) { }
        public void RemoveHandle(INetHandle handle) { }
        public void ConnectHost(string host, int port) { }
        public void NetState(QsNetState state) { }
        public void SendPack(QsEvent pack) { replies.Add(pack); }
        public long getDelayTime() { return 0; }
        public bool IsEnabled() { return true; }
    }
}
