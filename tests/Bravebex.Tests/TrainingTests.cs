using GameServer;
using UnityEngine;
using Xunit;
using static BattleFlowTests;
using static HostRun;

// The training modes through the host's scenes against the stand-in server: the mode page, a
// chapter's fields, chances and cool-down, a timed run in MainGame and its summary.
public class TrainingTests
{
    const string Chapter = Pm + "TraningChapterPage/", Hud = "UI Game/HUD/", Tip = "Globals/TipsBox/TipsItem(Clone)";

    static void OpenChapter(string kind)
    {
        Tap(Pm + "HomePage/Training");
        TapShown(Pm + "TrainingModePage/" + kind);
        Assert.True(Until(() => Shown(Chapter + "Field0"), 5));
    }

    // Coin training: the day's one chance, the field's detail, a run that the time up ends; the
    // summary's coins and the field's drops are added, the chance is used and the field refuses.
    [Fact]
    public void CoinTrainingEndsOnTimeAddsItsCoinsAndUsesTheDaysChance()
    {
        PlayerState p = SignIn("特训生", 1000, 100, 10);
        OpenChapter("Coin");
        Assert.Equal("今日剩余1次", Text(Chapter + "ChanceLeft"));
        Tap(Chapter + "Field0");
        TapShown(Pm + "BattleDetailPage/Start");
        Fight();
        Assert.Equal(SceneMode.eCoinTraining, RootScene.CurrentSceneMode);
        Assert.True(Play(() => Shown(Hud + "TimesUp/Type1"), 20, "Right/Sweep"));
        Assert.True(Play(() => Shown(Hud + "Summary/OK") && !Shown(Hud + "Summary/Waiting"), 5));
        Assert.True(Shown(Hud + "Summary/Star1"));
        Assert.Equal("200", Text(Hud + "Summary/Rewards/RewardItem(Clone)/Num"));
        Tap(Hud + "Summary/OK");

        Assert.True(Until(() => Text(Chapter + "ChanceLeft") == "今日次数已用完", 20));
        Assert.True(p.Coins > 1000 + 200);
        Assert.Equal(p.Coins.ToString(), Text(Menu + "Coin/Label"));
        Assert.Equal(1, p.ChapterPlays[100401]);
        Assert.True(Shown(Chapter + "Field0/NoChance"));
        Tap(Chapter + "Field0");
        Assert.True(Until(() => Shown(Tip), 5));
        Assert.Equal("今日次数已用完", Text(Tip));
        Assert.False(Shown(Pm + "BattleDetailPage"));
    }

    // A chapter played a minute ago cools down: its page shows the time left and the field refuses.
    [Fact]
    public void AChapterCoolingDownRefusesItsFields()
    {
        SignIn("冷却者", 1000, 100, 10, x => { x.ChapterPlays[100402] = 1; x.ChapterLastPlay[100402] = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10; });
        OpenChapter("Gem");
        Assert.Equal("今日剩余2次", Text(Chapter + "ChanceLeft"));
        Assert.StartsWith("冷却中 00:", Text(Chapter + "CoolDownLabel"));
        Tap(Chapter + "Field0");
        Assert.True(Until(() => Shown(Tip), 5));
        Assert.Equal("冷却中，请稍后再来", Text(Tip));
        Assert.False(Shown(Pm + "BattleDetailPage"));
    }
}
