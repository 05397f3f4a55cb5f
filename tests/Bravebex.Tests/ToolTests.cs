using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DataSim;
using PlayerState = GameServer.PlayerState;
using UnityEngine;
using Xunit;
using static HostRun;

// The developers' tools, each in its own scene opened by name (the host's `load`) after a sign-in,
// against the stand-in server.
public class ToolTests
{
    static T Load<T>(string scene) where T : MonoBehaviour
    {
        HostRun.Load(scene);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // The device's own account (the keyboard client's and the simulator's tourist login), made now
    // if no login has made it yet.
    static PlayerState Tourist() { bool isNew; return Game.Login(SystemInfo.deviceUniqueIdentifier, out isNew); }

    // Three socket clients log in, each as a new player, and act; the average delay is drawn.
    [Fact]
    public void TheLoadTestsClientsLogInAndTheAverageDelayShows()
    {
        SignIn("压测员");
        var manager = Load<PressureTestManager>("PressureTest");
        Assert.True(Until(() => manager.GetComponentsInChildren<PressureTest>().Count(t => t.PlayerID() != 0) == 3, 10));
        foreach (var t in manager.GetComponentsInChildren<PressureTest>()) Assert.NotNull(Game.Find(p => p.Id == t.PlayerID()));
        Assert.True(Until(() => EngineHost.GuiLabels.Any(l => l.StartsWith("AvgDelay: ") && l.EndsWith("ms")), 5));
    }

    // The keyboard client: a key before the login is refused by the server and the client logs the
    // refusal; then C logs in, U uses a key, B buys, P draws.
    [Fact]
    public void TheKeyboardClientLogsInUsesAKeyBuysAndDraws()
    {
        SignIn("键盘手");
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Load<TestNet>("TestNet");
            Wait(0.5);
            Program.Command("key U");
            Assert.True(Until(() => log.ToString().Contains("角色ID:0使用钥匙状态：" + IxvaZo.QsError.KickOut), 5));
            Program.Command("key C");
            Assert.True(Until(() => log.ToString().Contains("获取的骑士数量为：1"), 5));
            PlayerState p = Tourist();
            int keys = p.Keys, diamonds = p.Diamonds, coins = p.Coins;
            Program.Command("key U");
            Assert.True(Until(() => p.Keys == keys - 1, 5));
            Program.Command("key B");
            Assert.True(Until(() => p.Diamonds == diamonds - 10 && p.Coins == coins + 1000, 5));
            p.Coins = Math.Max(p.Coins, 10000); // enough for the bronze chest's draw, if no free one is held
            Program.Command("key P");
            Assert.True(Until(() => log.ToString().Contains("抽将成功！"), 5));
        }
        finally { Console.SetOut(console); }
    }

    // The broadcast file at the manager's host is polled: reachable with its delay; at a port where
    // no server listens, unreachable.
    [Fact]
    public void TheBroadcastTestShowsTheFileReachableAndUnreachableWithoutServer()
    {
        SignIn("广播员");
        var test = Load<BroadcastTest>("BroadcastTest");
        Assert.True(Until(() => test.IsConnected() && test.GetDelay() > 0, 5));

        int port = Scenes.ToolHttpPort;
        Scenes.ToolHttpPort = 1;
        try
        {
            test = Load<BroadcastTest>("BroadcastTest");
            Wait(1);
            Assert.False(test.IsConnected());
        }
        finally { Scenes.ToolHttpPort = port; }
    }

    [Fact]
    public void TheConfigsCheckLoadsItsList()
    {
        SignIn("校验员");
        Load<ConfigsCheck>("ConfigsCheck");
        Assert.Equal(File.ReadAllLines(Path.Combine(EngineHost.ResourcesPath, "Text", "ConfigsCheck.txt")).Length, ConfigsCheck.CheckSums.Count);
        Assert.Equal(32, ConfigsCheck.CheckSums["BattleField"].Length);
    }

    // The simulated player logs in as this device's tourist, who also holds an announcement and a
    // friend's mail, and plays its life to its end condition; the server's player changed as its
    // actions say. Frames run at a third of a second each, so its waits in battle pass quickly.
    [Fact]
    public void TheClientSimulatorPlaysToItsEndCondition()
    {
        SignIn("模拟员");
        PlayerState p = Tourist(); // the keyboard client's test may have made it
        p.Mails.AddRange(GameServer.Events.FirstMails()); // system mail, an announcement, a friend's key
        int level = p.Knights[20001].Level, plays;
        p.FieldPlays.TryGetValue(101001, out plays);
        var sim = Load<ClientSimulator>("ClientSimulator");
        for (var clock = Stopwatch.StartNew(); sim.RunTrigger && clock.Elapsed.TotalSeconds < 30; Thread.Sleep(2)) EngineHost.Step(1 / 3f);
        Assert.False(sim.RunTrigger);
        Assert.Equal(2, sim.m_Player.NumBattlePlayed);
        Assert.DoesNotContain(p.Mails, m => m.Type == 1); // the system mail read
        Assert.Equal(3, p.FieldStars[101001]); // lost once, then won
        Assert.Equal(plays + 1, p.FieldPlays[101001]);
        Assert.True(p.Knights[20001].Level > level); // its upgrades
        Assert.Equal(GameServer.Game.Today, p.SignInDay); // the day's sign-in gift
    }

    // Loaded after signing in, the offline server's settings load its lottery tables and set its
    // mode; the mock switch stays off, so the game still talks to the server.
    [Fact]
    public void TheMockServerConfLoadsItsLotteriesAndSetsTheMode()
    {
        SignIn("离线员");
        Load<MockServerConf>("MockServerConf");
        Assert.Equal(MockServer.SvMode.Rich, MockServer.Ins.SimMode);
        Assert.Equal(3, MockLotteryServer.Ins.Lotteries[60001].Candidates.Count);
        Assert.Single(MockLotteryServer.Ins.Lotteries[60002].Specials);
    }

    // The first scene's benchmark reads the stored score on this platform (none: "NA"), and the
    // login request carries it.
    [Fact]
    public void TheBenchmarkScoreGoesIntoTheLogin()
    {
        PlayerState p = SignIn("跑分员");
        Assert.Equal("NA", Benchmark.Score);
        Assert.EndsWith("-NA", p.Gpu);
    }
}
