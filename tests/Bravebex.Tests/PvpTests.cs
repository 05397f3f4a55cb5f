using System;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using static HostRun;

// The PvP arena as a player meets it, through the host's scenes against the stand-in server. The
// arena is open 08:00-22:00 (PvpArena.csv) of the server's clock, which each test sets.
public class PvpTests
{
    const string Home = Pm + "PvpHomePage/", Arena = Home + "Arena/", Props = Pm + "InfinitePropsPage/", Match = Pm + "PvpMatchPage/",
        Result = Pm + "PvpResultPage/", Hud = "UI Game/HUD/";

    // Runs with the server's clock at that hour (UTC) of today.
    static void At(int hour, Action run)
    {
        GameServer.Game.ClockOffset = (int)(TimeSpan.FromHours(hour) - DateTime.UtcNow.TimeOfDay).TotalSeconds;
        try { run(); }
        finally { GameServer.Game.ClockOffset = 0; }
    }

    static void OpenArena()
    {
        Wait(1);
        Tap(Pm + "HomePage/BattleInfinite");
        Assert.True(Until(() => Shown(Pm + "InfiniteRankingPage/Pvp"), 10));
        Tap(Pm + "InfiniteRankingPage/Pvp");
        Assert.True(Until(() => Shown(Home + "Records"), 5));
    }

    // A match cancelled while it is made costs nothing; the next one takes the fee and an opponent
    // with a score, the run is scored against it, the result read (a win takes the reward) and listed.
    [Fact]
    public void AMatchInOpenHoursIsScoredAgainstTheOpponentsScore()
    {
        At(12, () =>
        {
            PlayerState p = SignIn("竞技者", 2000, 100, 10);
            OpenArena();
            Assert.Equal("500", Text(Arena + "CostLabel"));
            Tap(Arena + "ButtonOpened");
            Tap(Props + "Enter");
            Assert.True(Until(() => Shown(Match + "Cancel"), 5));
            Tap(Match + "Cancel");
            Assert.True(Until(() => Shown(Props + "Enter"), 5));
            Assert.Equal(2000, p.Coins);
            Assert.Empty(p.PvpRecords);

            Tap(Props + "Enter");
            Assert.True(Until(() => p.PvpRecords.Count == 1 && Text(Match + "Opponent/PlayerName") == p.PvpRecords[0].OppoNickName, 10));
            RspPvpPack.Record rec = p.PvpRecords[0];
            Assert.Equal(1500, p.Coins);
            BattleFlowTests.Fight();
            Assert.True(BattleFlowTests.Play(() => Shown(Hud + "GameOver/Window/Again"), 120));
            Wait(0.5); // the window wakes (its Start) a frame after it shows
            Tap(Hud + "GameOver/Window/Again");
            Assert.True(BattleFlowTests.Play(() => rec.State == 1 && Shown(Hud + "SummaryInfinite/OK"), 20));
            Tap(Hud + "SummaryInfinite/OK");
            Assert.True(Until(() => Text(Result + "OpScore") == rec.OppoScore.ToString(), 20));
            Assert.Equal(rec.MyScore.ToString(), Text(Result + "MyScore"));
            Assert.Equal(Math.Sign(rec.MyScore - rec.OppoScore), rec.Result);
            Assert.True(Shown(Result + "MyReult/" + (rec.Result == 1 ? "Win" : rec.Result == 0 ? "Draw" : "Lose")));

            int diamonds = p.Diamonds;
            Tap(Result + "Confirm");
            Assert.True(Until(() => Shown(Home + "Records"), 5));
            Assert.Equal(2, rec.State);
            Assert.Equal(diamonds + (rec.Result == 1 ? 20 : 0), p.Diamonds);
            Tap(Home + "Records");
            Assert.True(Until(() => Text(Pm + "PvpRecordPage/Records/Scroll/Grid/PvpRecordItem(Clone)/OpNickName") == rec.OppoNickName, 5));
        });
    }

    [Fact]
    public void OutsideTheOpenHoursTheArenaRefusesAMatch()
    {
        At(23, () =>
        {
            PlayerState p = SignIn("夜行者", 2000, 100, 10);
            OpenArena();
            Assert.False(Shown(Arena + "ButtonOpened"));
            Assert.Equal("08:00-22:00", Text(Arena + "ButtonClosed/Hours"));
            Tap(Arena + "ButtonClosed");
            Assert.True(Until(() => Text("Globals/TipsBox/TipsItem(Clone)") == "竞技场尚未开放", 5));
            Assert.False(Shown(Props + "Enter"));
            Assert.Empty(p.PvpRecords);
        });
    }

    // A match whose run never came stays in progress; the home page asks again after its interval,
    // and once the server has settled it (the run's time over: no score) its button shows the result.
    [Fact]
    public void TheHomePagePollsAMatchInProgressUntilItIsSettled()
    {
        var rec = new RspPvpPack.Record { RecordId = 1, ArenaId = 100501, TimeStamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), OppoNickName = "对手", OppoPortraitUrl = "",
            OppoScore = 100, OppoKnightId = 20001, OppoPetId = -1, MyKnightId = 20001, MyPetId = -1 };
        SignIn("守候者", 1000, 100, 10, x => x.PvpRecords.Add(rec));
        Func<bool> badge = () => Program.Find(Pm + "HomePage/BattleInfinite/New").GetComponent<UISprite>().enabled;
        Assert.False(badge());
        rec.TimeStamp -= 700;
        for (int i = 0; i < 200 && !badge(); i++)
        {
            EngineHost.Step(1f);
            Thread.Sleep(2);
        }
        Assert.True(badge());
        Assert.Equal(-1, rec.Result);
    }
}
