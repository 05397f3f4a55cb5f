using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static BattleFlowTests;
using static HostRun;

// The guides through the host's scenes against the stand-in server: the guided first battle of a
// new player with its stories, the home page's guide stories and the field guide, each kept done.
public class StoryTests
{
    const string Hud = "UI Game/HUD/", InGame = "RootCamera/CamRoot/StoryCamera/", Home = "UI Root/Stories/Camera/";

    // Presses the control a battle story waits on, once it shows.
    static void Step(string story, string control, float gameSeconds = 60, string pressEvery = "Right/Sweep")
    {
        Assert.True(Play(() => Shown(InGame + story + "(Clone)/" + control), gameSeconds, pressEvery), story + " not shown");
        Program.Command("press " + InGame + story + "(Clone)/" + control);
    }

    // A tap anywhere, once the step has shown its least time (a second).
    static void TapAnywhere()
    {
        Play(() => false, 1.1f);
        Program.Command("tap");
    }

    // A new player's first battle plays its guide: a tap, jump, attack, the jet at the brute, the break;
    // it ends in the summary, and MainUI opens battle select; signed in again, the home page comes.
    [Fact]
    public void ANewPlayersGuidedFirstBattleEndsInBattleSelectAndIsNotPlayedAgain()
    {
        Register("新兵");
        Assert.True(Until(() => Shown(InGame + "FirstBattle(Clone)/Step0"), 30));
        Assert.Equal("魔物来袭了！点击屏幕继续。", Text(InGame + "FirstBattle(Clone)/Step0"));
        Assert.Equal(0f, Time.timeScale);
        TapAnywhere();
        Step("FirstBattle", "Jump", 5, null);
        Step("FirstBattle", "Sweep", 5, null);
        Step("BruteComing", "Jet");
        Step("BreakIn", "Sweep", 5, null);
        Assert.True(Play(() => Shown(InGame + "BreakDie(Clone)/Step0"), 60, "Right/Sweep"));
        TapAnywhere();
        Assert.True(Play(() => Shown(Hud + "Summary/OK") && !Shown(Hud + "Summary/Waiting"), 90, "Right/Sweep"));
        Assert.True(Shown(Hud + "Summary/Star1"));
        Tap(Hud + "Summary/OK");
        Assert.True(Until(() => Shown(Pm + "BattleSelectPage/Normal/Chapter/101002/UnderWay"), 20));

        Login(false, () => Text(Pm + "HomePage/Name") == "新兵");
        Assert.Equal("MainUI", Application.loadedLevelName);
    }

    // The home page's guide leads to battle select and is kept done; the field guide plays before the
    // field's detail and is kept done; signed in again, neither shows, and the next guide's re-entry
    // leads from the home page to the training page, where that guide shows and is kept done.
    [Fact]
    public void EachGuideShowsUntilItIsDoneAndTheServerKeepsIt()
    {
        PlayerState p = SignIn("学徒", setup: x => x.Guides = new sbyte[PlayerState.GuideCount / 8]);
        Assert.True(Until(() => Shown(Home + "HomeBattle(Clone)/Step0"), 10));
        Assert.Equal("点击冒险，继续你的征程。", Text(Home + "HomeBattle(Clone)/Step0"));
        Tap(Home + "HomeBattle(Clone)/BattleFinite");
        Assert.True(Until(() => p.GuideDone(1) && Shown(Pm + "BattleSelectPage/Normal/Chapter/101002"), 10));
        Assert.False(Shown(Home + "HomeBattle(Clone)"));

        Tap(Pm + "BattleSelectPage/Normal/Chapter/101002");
        Assert.True(Until(() => Shown(Home + "FieldGuide(Clone)/Step0"), 5));
        Assert.False(Shown(Pm + "BattleDetailPage"));
        Wait(1.1);
        Program.Command("tap");
        Assert.True(Until(() => p.GuideDone(3) && Shown(Pm + "BattleDetailPage/Start"), 10));

        Login(false, () => Text(Pm + "HomePage/Name") == "学徒");
        Assert.True(Until(() => Shown(Home + "TrainingReEntry(Clone)/Training"), 10));
        Assert.False(Shown(Home + "HomeBattle(Clone)"));
        Wait(0.5); // the home page has come in
        Tap(Home + "TrainingReEntry(Clone)/Training");
        Assert.True(Until(() => Shown(Home + "TrainingGuide(Clone)/Step0"), 10));
        Wait(1.1);
        Program.Command("tap");
        Assert.True(Until(() => p.GuideDone(2), 10));
        Assert.False(p.GuideDone(4));
    }

    // A first start (a new install keeps no start) plays the game's CG, whatever ran before; the
    // settings page's button plays it again.
    [Fact]
    public void TheCGPlaysOnTheFirstStartAndFromTheSettingsPage()
    {
        int before = EngineHost.PlayedMovies.Count;
        PlayerPrefs.SetString("playFirstTime", "true");
        Load("Start");
        Assert.True(Until(() => EngineHost.PlayedMovies.Count > before, 10));
        Assert.Equal("CG.mp4", EngineHost.PlayedMovies.Last());
        SignIn("影迷");
        int played = EngineHost.PlayedMovies.Count;
        Tap(Pm + "HomePage/Setting");
        TapShown(Pm + "SystemSettingPage/CG");
        Assert.Equal(played + 1, EngineHost.PlayedMovies.Count);
        Assert.Equal("CG.mp4", EngineHost.PlayedMovies.Last());
    }
}
