using System;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using static HostRun;

// The campaign as a player plays it, through the host's scenes against the stand-in server: battle
// select, a field, the fight in MainGame by the HUD's buttons, the summary and back to MainUI.
public class BattleFlowTests
{
    const string Select = Pm + "BattleSelectPage/", Detail = Pm + "BattleDetailPage/", Hud = "UI Game/HUD/";

    // Frames of game time as fast as they run (the fight needs no real time), until done() or the
    // game time is up.
    internal static bool Play(Func<bool> done, float gameSeconds, string pressEvery = null)
    {
        int frame = 0;
        for (float t = 0; t < gameSeconds; t += 1 / 30f)
        {
            if (done()) return true;
            if (pressEvery != null && ++frame % 12 == 0) Program.Command("press " + Hud + pressEvery);
            EngineHost.Step(1 / 30f);
            Thread.Sleep(1);
        }
        return done();
    }

    internal static void TapShown(string path)
    {
        Assert.True(Until(() => Shown(path), 10), "not shown: " + path);
        Tap(path);
    }

    internal static void Open(int field)
    {
        Wait(1);
        TapShown(Pm + "HomePage/BattleFinite");
        if (field > 102000) Tap(Select + "Tabs/Hard");
        TapShown(Select + (field > 102000 ? "Hard" : "Normal") + "/Chapter/" + field);
        Assert.True(Until(() => Shown(Detail + "Start"), 10));
    }

    // The field's fight, once its entrance has played.
    internal static void Fight()
    {
        Assert.True(Until(() => Application.loadedLevelName == "MainGame" && SceneManager.Instance != null && SceneManager.Instance.IsEntranceCompleted(), 30));
    }

    // The summary's button back to MainUI, once the upload is through.
    static void BackFromSummary()
    {
        Assert.True(Until(() => Shown(Hud + "Summary/OK") && !Shown(Hud + "Summary/Waiting"), 20));
        Tap(Hud + "Summary/OK");
        Assert.True(Until(() => Shown(Select + "Normal/Chapter/101002"), 20));
    }

    // Start spends the field's keys and loads the fight; pause stops it, quit goes back to MainUI.
    [Fact]
    public void StartingAFieldSpendsItsKeysAndPauseThenQuitLeavesIt()
    {
        PlayerState p = SignIn("远征者", 1000, 100, 10);
        Open(101002);
        Assert.Equal("x1", Text(Detail + "KeyConsume"));
        Tap(Detail + "Start");
        Fight();

        Assert.Equal(9, p.Keys);
        Assert.Equal(9, IxvaZo.Player.Ins.Asset.Key.Number);
        Assert.True(CharacterController2D.Instance.IsAlived());
        Tap(Hud + "Pause");
        Assert.Equal(0f, Time.timeScale);
        Tap(Hud + "PauseWindow/Container/Quit");
        Assert.True(Until(() => Shown(Select + "Normal/Chapter/101002"), 20));
    }

    // The hero attacks by the HUD's sweep button: the enemies and the boss die, coins and the potion
    // are picked up, the boss's death ends the level; the summary uploads and the server's drops
    // come back with the coins.
    [Fact]
    public void AFightWonByTheHudsButtonsEndsInTheSummaryAndItsRewards()
    {
        PlayerState p = SignIn("剑客", 1000, 100, 10);
        Open(101002);
        Tap(Detail + "Start");
        Fight();
        Program.Command("press " + Hud + "Left/Jump");
        Assert.True(Play(() => CharacterController2D.Instance.transform.position.y > 2f, 1));
        Assert.True(Play(() => SceneManager.Instance.m_BossAIKillCount == 1, 90, "Right/Sweep"));
        var scene = SceneManager.Instance;
        Assert.True(scene.m_TotalCoins > 0);
        Assert.Equal(new[] { 21001 }, scene.m_ChestIDList);
        Assert.True(Play(() => Shown(Hud + "Summary/OK"), 10));

        BackFromSummary();
        Assert.True(p.FieldStars[101002] > 0);
        Assert.Equal(1, p.Props[72001]);
        Assert.Equal(1, IxvaZo.Player.Ins.Asset.Count(72001));
        Assert.Equal(1, p.Props[21001]); // the boss's chest
        Assert.Equal(p.Coins.ToString(), Text(Menu + "Coin/Label"));
        Assert.True(p.Coins > 1000 + 150);
        Tap(Select + "Back"); // the bag holds the chest's soul stone
        Tap(Pm + "HomePage/Props");
        Tap(Pm + "PropBagPage/Tabs/SoulStonesTab");
        Assert.Equal("见习骑士灵魂石", Text(Pm + "PropBagPage/PropBlock/Preview/PropNameLabel"));
        Assert.Equal("1", Text(Pm + "PropBagPage/Window/Grid/PropRow(Clone)/PropItem(Clone)/NumberGo/NumberLabel"));
    }

    // A field stronger than the hero asks first; the hero left alone dies: a revive costs diamonds
    // and he lives on, the next costs more than are left (a tip says so); giving up ends in a
    // summary without stars.
    [Fact]
    public void DeathOffersRevivesForDiamondsUntilTheyRunShort()
    {
        PlayerState p = SignIn("猎人", 1000, 30, 10, x => x.FieldStars[101002] = 3);
        Open(101003);
        Tap(Detail + "Start");
        TapShown(Pm + "BattleConfirmPage/Continue");
        Fight();
        Assert.True(Play(() => Shown(Hud + "GameOver/Window/Revive"), 90));
        Assert.Equal("X 20", Text(Hud + "GameOver/Window/Diamond"));
        Tap(Hud + "GameOver/Window/Revive");
        Assert.True(Until(() => !Shown(Hud + "GameOver"), 10));
        Assert.Equal(10, p.Diamonds);
        Assert.Equal(10, IxvaZo.Player.Ins.Asset.Diamond.Number);
        Assert.True(CharacterController2D.Instance.IsAlived());

        Assert.True(Play(() => Shown(Hud + "GameOver/Window/Revive"), 90));
        Assert.Equal("X 40", Text(Hud + "GameOver/Window/Diamond"));
        Tap(Hud + "GameOver/Window/Revive");
        Assert.True(Until(() => Shown("Globals/TipsBox/TipsItem(Clone)"), 5));
        Assert.Equal(10, p.Diamonds);
        Tap(Hud + "GameOver/Window/Again");
        Assert.True(Play(() => Shown(Hud + "Summary/OK"), 10));
        Assert.False(Shown(Hud + "Summary/Star1"));
        BackFromSummary();
        Assert.False(p.FieldStars.ContainsKey(101003) && p.FieldStars[101003] > 0);
    }

    // A field won with three stars is swept for a card and its keys, and gives the field's drops;
    // a field not yet won can't be swept.
    [Fact]
    public void AThreeStarFieldIsSweptForItsDropsAndAnUnwonOneIsNot()
    {
        PlayerState p = SignIn("扫荡者", 1000, 100, 10, x => { x.FieldStars[101002] = 3; x.Props[72001] = 2; });
        Open(101002);
        Assert.Equal("2", Text(Detail + "WipeOutCardCount"));
        Tap(Detail + "WipeOut");
        Assert.True(Until(() => Shown(Pm + "BattleWipeOutPage/OK"), 10));
        Assert.True(p.Coins >= 1150);
        Assert.Equal(p.Coins - 1000 + "", Text(Pm + "BattleWipeOutPage/WipOutCoin"));
        Assert.Equal(9, p.Keys);
        Assert.Equal(2, p.Props[72001]); // one card spent, one dropped
        Assert.Equal(2, IxvaZo.Player.Ins.Asset.Count(72001));
        Assert.Equal(p.Coins.ToString(), Text(Menu + "Coin/Label"));
        Tap(Pm + "BattleWipeOutPage/OK");
        Tap(Detail + "Close");

        TapShown(Select + "Normal/Chapter/101003");
        Assert.True(Until(() => Shown(Detail + "LabelWipe"), 10));
        Tap(Detail + "WipeOut");
        Assert.False(Shown(Pm + "BattleWipeOutPage"));
        Assert.Equal(9, p.Keys);
    }

    [Fact]
    public void StartingWithoutKeysOpensTheLackOfKeysTip()
    {
        PlayerState p = SignIn("穷骑士", 1000, 100, 0);
        Open(101002);
        Tap(Detail + "Start");
        Assert.True(Until(() => Shown("UI Root/LackTipBox/Body"), 5));
        Assert.Equal("钥匙不足", Text("UI Root/LackTipBox/Body/Title"));
        Assert.Equal("MainUI", Application.loadedLevelName);
        Assert.Equal(0, p.Keys);
    }

    // The battle sync brings the day's plays: a hard field played its three times today is shut.
    [Fact]
    public void AFieldPlayedItsTimesTodayIsShut()
    {
        PlayerState p = SignIn("老兵", 1000, 100, 10, x => { x.FieldStars[101003] = 3; x.FieldPlays[102001] = 3; x.ChapterPlays[100201] = 3; x.ChapterLastPlay[100201] = 0; });
        Open(102001);
        Assert.Contains("0", Text(Detail + "TimesLeft"));
        Tap(Detail + "Start");
        TapShown(Pm + "BattleConfirmPage/Continue");
        Assert.True(Until(() => Shown("Globals/TipsBox/TipsItem(Clone)"), 5));
        Assert.Contains("试炼之路", Text("Globals/TipsBox/TipsItem(Clone)"));
        Assert.Equal(10, p.Keys);
        Assert.Equal("MainUI", Application.loadedLevelName);
    }
}
