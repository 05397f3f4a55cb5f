// The tools' scenes, each opened on its own (the host's `load`), as the developers' scenes hold
// them: the load test, the keyboard client, the broadcast test, the configs check, the client
// simulator and the offline server's settings. Their addresses point at the stand-in server.
using DataSim;
using UnityEngine;
using static Program;

public static partial class Scenes
{
    // The stand-in server that the tools' inspector addresses name (the README's; a test sets its own).
    public static string ToolHost = "127.0.0.1";
    public static int ToolHttpPort = 18080, ToolTcpPort = 18081;

    public static void PressureTest()
    {
        C<PressureTestManager>("PressureTest", "m_HostIP", ToolHost, "m_Port", ToolTcpPort, "m_ClientCount", 3);
    }

    public static void TestNet()
    {
        C<TestNet>("TestNet", "HostIP", ToolHost, "Port", ToolTcpPort);
    }

    // The manager holds the host whose Broadcast.txt is polled (the HTTP side); it spawns no client.
    public static void BroadcastTest()
    {
        C<PressureTestManager>("PressureTest", "m_HostIP", ToolHost + ":" + ToolHttpPort, "m_Port", ToolTcpPort, "m_ClientCount", 0);
        C<BroadcastTest>("PressureTest/BroadcastTest");
    }

    public static void ConfigsCheck()
    {
        C<ConfigsCheck>("ConfigsCheck", "m_File", "Text/ConfigsCheck.txt");
    }

    // A player who plays the first field again and again (the stupid type): the battle simulator
    // fails it once, then wins it with numbers drawn from its ranges; the run ends after two battles.
    public static void ClientSimulator()
    {
        C<QsNetOperationUpdater>("Net");
        var line = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        var battle = new BattleSimulator { m_NumericMode = BattleSimulator.NumericMode.Range };
        battle.m_NormalOneStarFailExp[0] = 1;
        var player = new PlayerSimulator { m_PlayerType = PlayerType.Stupid, m_BattleSimulator = battle, m_ControlSkillCurve = line, m_SkillImproveBattleCnt = 10,
            m_BattleMotiveConf = new BattleMotiveConf { m_PassTendOnContinuousFail = new CurveEvaluator { m_Curve = line },
                m_FunnyOnRepeativePlay = new CurveEvaluator { m_Curve = line }, m_UpgradeOnContiousPendingFail = new CurveEvaluator { m_Curve = line } },
            m_EntityMotiveConf = new EntityMotiveConf(), m_UpgradeMotiveConf = new UpgradeMotiveConf() };
        C<ClientSimulator>("ClientSimulator", "m_Player", player, "RunTrigger", true, "m_SimEndCondition", new ClientSimulator.SimulateEndCondition { NumBattlePlayed = 1 });
    }

    public static void MockServerConf()
    {
        Prefabs();
        C<QsNetOperationUpdater>("Net");
        C<MockServerConf>("MockServer", "ServerMode", MockServer.SvMode.Rich, "m_Configs", "~/Configs",
            "m_LotteryConf", "Tables/LotteryCandidates.csv", "m_LotterySp", "Tables/LotterySpecials.csv");
    }
}
