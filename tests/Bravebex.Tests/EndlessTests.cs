using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using static HostRun;

// Endless mode, its ranking and the split bundle's download as a player meets them, through the
// host's scenes against the stand-in server.
public class EndlessTests
{
    const string Ranking = Pm + "InfiniteRankingPage/", Props = Pm + "InfinitePropsPage/", Summary = "UI Game/HUD/SummaryInfinite/";

    static string Tile(int i) { return Props + "Grid/PropStoreItem(Clone)[" + i + "]/"; }

    static void OpenProps()
    {
        Wait(1);
        Tap(Pm + "HomePage/BattleInfinite");
        Assert.True(Until(() => Shown(Ranking + "Start"), 10));
        Tap(Ranking + "Start");
        Assert.True(Until(() => Shown(Tile(1) + "Buy"), 10));
    }

    // A random prop and a traded one go into the run as buffs; the first level is the first split's
    // and, its boss beaten, the next is the second split's; death ends the run; the summary uses the
    // props up, uploads the score and shows the rival overtaken; the ranking then shows the score.
    [Fact]
    public void AnEndlessRunWithBoughtPropsRisesPastARival()
    {
        HostRun.Game.AddRanked("落后者", 1);
        PlayerState p = SignIn("无尽者", 2000, 100, 10);
        OpenProps();
        Tap(Tile(0) + "Buy");
        Assert.True(Until(() => Text(Tile(0) + "CountFrame/Count") == "1", 5));
        int random = new[] { 80101, 80102 }.Single(id => p.Props.ContainsKey(id) && p.Props[id] == 1);
        Tap(Tile(1) + "Buy");
        Assert.True(Until(() => Text(Tile(1) + "CountFrame/Count") == "1", 5));
        Assert.Equal(500, p.Coins);
        Tap(Props + "Enter");
        BattleFlowTests.Fight();
        Assert.IsType<SceneManagerInfinite>(SceneManager.Instance);
        Assert.True(BattleFlowTests.Play(() => CharacterController2D.Instance.GetBuffPool().Buff.Summary.ExtraScoreRatio == 0.2f, 3));
        Assert.Equal("Normal_1", SceneManager.Instance.m_SceneLevel.name);

        Assert.True(BattleFlowTests.Play(() => SceneManager.Instance.m_LevelPassCount == 1, 120, "Right/Sweep"));
        Assert.Equal("2", SceneManager.Instance.m_SceneLevelKey);
        Assert.True(BattleFlowTests.Play(() => Shown("UI Game/HUD/GameOver/Window/Again"), 120));
        Wait(0.5); // the window wakes (its Start) a frame after it shows
        Tap("UI Game/HUD/GameOver/Window/Again");
        Assert.True(BattleFlowTests.Play(() => Text(Summary + "RankChange/Overtaken/NickName") == "落后者", 20));
        Assert.Equal(p.BestScore.ToString(), Text(Summary + "RankChange/Me/Score"));
        Assert.Equal("分数加成20%", Text(Summary + "PointsExtra"));
        Assert.Equal(0, p.Props[80201]);
        Assert.Equal(0, p.Props[random]);

        Tap(Summary + "OK");
        string me = Ranking + "NearBy/Scroll/Grid/RankingItem(Clone)[0]/";
        Assert.True(Until(() => Text(me + "NickName") == "无尽者", 20));
        Assert.Equal(p.BestScore.ToString(), Text(me + "Score"));
        Assert.Equal("落后者", Text(Ranking + "NearBy/Scroll/Grid/RankingItem(Clone)[1]/NickName"));
    }

    // Past the third level the enemies still take their numbers from NumericalLevel's row of their level.
    [Fact]
    public void AnEndlessLevelPastTheThirdTakesItsEnemiesFromTheTable()
    {
        SignIn("远征者", 2000, 100, 10);
        OpenProps();
        Tap(Props + "Enter");
        BattleFlowTests.Fight();
        Assert.True(BattleFlowTests.Play(() => SceneManager.Instance.m_LevelPassCount == 3, 180, "Right/Sweep"));
        SimpleAI goblin = null;
        Assert.True(BattleFlowTests.Play(() => (goblin = PoolSpawner.DefaultRoot.GetComponentsInChildren<SimpleAI>().FirstOrDefault(a => a.m_TypeName == "Goblin")) != null, 20));
        Assert.Equal(435f, goblin.m_BattleData.LifeMax);
        Assert.Equal(48f, goblin.m_BattleData.BaseAttack);
    }

    [Fact]
    public void BuyingAPropWithTooFewCoinsOpensTheLackOfCoinsTip()
    {
        PlayerState p = SignIn("穷游侠", 300, 100, 10);
        OpenProps();
        Tap(Tile(0) + "Buy");
        Assert.True(Until(() => Shown("UI Root/LackTipBox/Body"), 5));
        Assert.Equal("金币不足", Text("UI Root/LackTipBox/Body/Title"));
        Assert.Equal(300, p.Coins);
        Assert.Empty(p.Props);
        Tap("UI Root/LackTipBox/Body/No");
    }

    // With the split bundle served and not yet stored, a field beyond the free set opens the
    // download page, whose close cancels; the download unpacks the bundle where IndirectReference
    // opens it, and the field starts.
    [Fact]
    public void AFieldBeyondTheFreeSetDownloadsTheSplitBundleFirst()
    {
        const string Detail = Pm + "BattleDetailPage/", Download = Pm + "DownloadSplitBundlesPage/";
        SplitBundle.Served = true;
        // A new start of the app: the login scene checks the version and syncs the bundles again.
        typeof(AccountLobbyPage).GetField("_AnnouncementDisplayed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        SignIn("远行者", 1000, 100, 10, x => x.FieldStars[101003] = 3);
        Assert.True(File.Exists(IndirectReference.GetSplitBundlesFileInfoPath()));
        BattleFlowTests.Open(102001);
        Tap(Detail + "Start");
        Assert.True(Until(() => Shown(Download + "Download"), 5));
        Tap(Download + "Close");
        Assert.True(Until(() => !Shown(Download + "Download"), 5));

        Tap(Detail + "Start");
        Assert.True(Until(() => Shown(Download + "Download"), 5));
        Tap(Download + "Download");
        Assert.True(Until(() => Shown(Download + "Complete"), 10));
        Assert.True(File.Exists(IndirectReference.GetSplitBundlesFilePath()));
        Tap(Download + "Complete");
        Tap(Detail + "Start");
        BattleFlowTests.TapShown(Pm + "BattleConfirmPage/Continue");
        BattleFlowTests.Fight();
        Tap("UI Game/HUD/Pause");
        Tap("UI Game/HUD/PauseWindow/Container/Quit");
        Assert.True(Until(() => Shown(Pm + "BattleSelectPage/Hard/Chapter/102001"), 20));
    }
}
