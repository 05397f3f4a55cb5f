/*
 * Checks mail, announcements, broadcasts, tasks, the daily sign-in, activities and the opening
 * gift by tapping the home page's buttons and reading labels and the server's PlayerState. Every
 * test signs in through SignInAs with 12345 coins and 678 diamonds, so the balances asserted below
 * are those plus or minus a reward. Two tests run client operations directly,
 * TaskData.CompleteTask and Player.GetFirstPayAward, to check refusals that the UI does not offer
 * to tap.
 */
using System.Linq;
using GameServer;
using IxvaZo;
using Xunit;
using static HostRun;

// Mail, announcements and broadcasts, tasks, the daily sign-in, activities and the main-line gift,
// through the home page's buttons against the stand-in server.
public class EventTests
{
    const string Box = Pm + "MailBoxPage/", Coins = Menu + "Coin/Label", Diamonds = Menu + "Diamond/Label";

    // A returning player of that name (each test its own) with the server's first mail, the
    // announcement left out unless asked for.
    static PlayerState SignInAs(string name, bool announcement = false)
    {
        // Mails of type 0 are filtered out unless announcement is true. Only the announcement test
        // asks for them, because they pop up over the home page.
        return SignIn(name, 12345, 678, 15, p => p.Mails.AddRange(Events.FirstMails().Where(m => announcement || m.Type != 0)));
    }

    [Fact]
    public void TheMailBoxTakesTheCoinsOfAMailAndReadsAllTheRest()
    {
        var p = SignInAs("邮件");
        Tap(Pm + "HomePage/Mail");
        Tap(Box + "System/Grid/MailItem(Clone)[0]");
        Assert.Equal("登录奖励", Text(Pm + "MailViewPage/Title"));
        Tap(Pm + "MailViewPage/OK");
        // The mail's coins raise 12345 to 12845, and the server drops mail 1.
        Assert.True(Until(() => Text(Coins) == "12845", 5));
        Assert.DoesNotContain(p.Mails, m => m.Id == 1);

        Tap(Box + "SystemTab");
        // ReadAll on the system tab takes the rewards of the system mails: diamonds rise from 678
        // to 698, and none of type 1 is left on the server or in the list.
        Tap(Box + "ReadAll");
        Assert.True(Until(() => Text(Diamonds) == "698", 5));
        Assert.DoesNotContain(p.Mails, m => m.Type == 1);
        Assert.False(Shown(Box + "System/Grid/MailItem(Clone)"));
    }

    [Fact]
    public void AnAnnouncementMailPopsUpOnTheHomePageAndTheBarShowsEachBroadcastInTurn()
    {
        var p = SignInAs("公告", true);
        Assert.True(Until(() => Text(Pm + "AnnouncementPage/Title") == "版本公告", 5));
        Tap(Pm + "AnnouncementPage/OK");
        // The test waits for both the server dropping the type 0 mail and the page closing.
        Assert.True(Until(() => !p.Mails.Exists(m => m.Type == 0) && !Shown(Pm + "AnnouncementPage/Title"), 5));
        Assert.True(Until(() => Text(Pm + "HomePage/Broadcast/Label") == Events.Broadcasts[0], 5));
        Assert.True(Until(() => !Shown(Pm + "HomePage/Broadcast"), 10)); // its scroll ends and the bar hides,
        Assert.True(Until(() => Text(Pm + "HomePage/Broadcast/Label") == Events.Broadcasts[0], 20)); // till the next line's interval
    }

    [Fact]
    public void AMetTaskIsCompletedWithItsRewardAndLeavesTheList()
    {
        var p = SignInAs("任务");
        Tap(Pm + "HomePage/Task");
        Tap(Pm + "TaskPage/LongTermTab");
        const string Item = Pm + "TaskPage/LongTerm/Grid/TaskItem(Clone)";
        Assert.Equal("小有积蓄", Text(Item + "/Name"));
        Tap(Item + "/ButtonClaim");
        // The claim shows a reward count of 20, and the menu's diamonds go from 678 to 698.
        Assert.True(Until(() => Text(Pm + "TaskCompletePage/Rewards/Grid/ModelItem(Clone)/LabelCount") == "20", 5));
        Assert.Equal("698", Text(Diamonds));
        // TasksDone is keyed by task id, so the claimed task 90001 appears among its keys.
        Assert.Contains(90001, p.TasksDone.Keys);
        Tap(Pm + "TaskCompletePage/OK");
        Assert.True(Until(() => !Shown(Item), 5));
    }

    // The friend-key task compares Statistics' count of keys received today (0): it shows with no
    // claim button, and completing it is refused before it reaches the server.
    [Fact]
    public void ATaskNotYetMetCannotBeCompleted()
    {
        var p = SignInAs("未完成");
        Tap(Pm + "HomePage/Task");
        Assert.Equal("好友的心意", Text(Pm + "TaskPage/Daily/Grid/TaskItem(Clone)[1]/Name"));
        Assert.False(Shown(Pm + "TaskPage/Daily/Grid/TaskItem(Clone)[1]/ButtonClaim"));
        // Builds the completion for task 80002 straight from TaskHub, since the page shows no
        // button for it. The operation must return an error.
        var op = new TaskData.CompleteTask(TaskHub.Ins.GetTaskById(80002));
        op.Execute();
        Assert.True(op.Result.HasError);
        // The wait gives any request time to reach the server, so an empty TasksDone shows that
        // none was stored.
        Wait(0.5);
        Assert.Empty(p.TasksDone);
    }

    [Fact]
    public void TodaysSignInGiftIsTakenOnce()
    {
        var p = SignInAs("签到");
        Tap(Pm + "HomePage/SignIn");
        const string Day1 = Pm + "SignGiftPage/ContainerGrid/SignAligner(Clone)[0]/SignGiftItem(Clone)[0]";
        Assert.Equal("可领取", Text(Day1 + "/Pending"));
        Tap(Day1);
        // Day one's gift adds 500 coins (12345 to 12845) and its item flips to received.
        Assert.True(Until(() => Text(Coins) == "12845" && Text(Day1 + "/Received") == "已领取", 5));
        // A second tap on the same day adds nothing, and the server counts one receipt.
        Tap(Day1);
        Wait(0.5);
        Assert.Equal("12845", Text(Coins));
        Assert.Equal(1, p.SignInReceived);
    }

    [Fact]
    public void AMetRewardActivityIsClaimedAndTheFirstRechargeAwardIsNotGivenToAPlayerWhoNeverPaid()
    {
        var p = SignInAs("活动");
        Tap(Pm + "HomePage/Activity");
        // This player never paid, so this tap must give nothing. The diamond total below checks
        // that.
        Tap(Pm + "ActivityPage/FirstRecharge/GetAward");
        Tap(Pm + "ActivityPage/Tabs/Reward");
        Tap(Pm + "ActivityPage/Reward/Grid/RewardActivityItem(Clone)/ButtonClaim");
        Assert.True(Until(() => Text(Pm + "LotteryRewardPage/Any/Grid/RewardItem(Clone)/LabelCount") == "50", 5));
        Tap(Pm + "LotteryRewardPage/Back");
        // 678 + 50 = 728, so only the reward activity added diamonds, and FirstPay stays 0.
        Assert.True(Until(() => Text(Diamonds) == "728", 5));
        Assert.Contains(1001, p.ActivitiesClaimed);
        Assert.Equal(0, p.FirstPay);
    }

    // The award button is off for a player who never paid; the server refuses the award too.
    [Fact]
    public void TheServerRefusesTheFirstRechargeAwardToAPlayerWhoNeverPaid()
    {
        SignInAs("首充");
        // Calls the award operation directly, since the page keeps its button off.
        var op = new Player.GetFirstPayAward();
        op.Execute();
        // op.IsDone serves as the condition, so frames run until the request is answered.
        Assert.True(Until(op.IsDone, 5));
        Assert.True(op.Result.HasError);
        // The diamonds stay at 678.
        Assert.Equal("678", Text(Diamonds));
    }

    [Fact]
    public void TheOpeningRewardButtonTakesTodaysMainLineGift()
    {
        var p = SignInAs("开服");
        Assert.Equal("今日可领", Text(Pm + "HomePage/KaiFuReward/Today"));
        Tap(Pm + "HomePage/KaiFuReward");
        // The gift's first tile shows 1000, and the server holds two of prop 21001.
        Assert.True(Until(() => Text(Pm + "LotteryRewardPage/Any/Grid/RewardItem(Clone)[0]/LabelCount") == "1000", 5));
        Assert.Equal(2, p.Props[21001]);
        Tap(Pm + "LotteryRewardPage/Back");
        // 12345 + 1000 = 13345 coins, and the button switches to tomorrow's label.
        Assert.True(Until(() => Text(Coins) == "13345" && Text(Pm + "HomePage/KaiFuReward/Tomorrow") == "明日可领", 5));
    }
}
