using System.Linq;
using PlayerState = GameServer.PlayerState;
using IxvaZo;
using UnityEngine;
using Xunit;
using static HostRun;

// The store, recharge, VIP, lottery and gift-code pages against the stand-in server's mall.
public class StoreTests
{
    const string Store = Pm + "StorePage/", Reward = Pm + "LotteryRewardPage/", Lack = "UI Root/LackTipBox/Body/", Exchange = Pm + "ExchangePage/";
    const string BuyCoins = Store + "Coin/Grid/StoreItem(Clone)/Buy", BuyDiamonds = Store + "Diamond/Grid/StoreItem(Clone)/Buy";

    static bool Tip(string text)
    {
        return EngineHost.RootObjects().Any(r => r.GetComponentsInChildren<UILabel>().Any(l => l.text == text));
    }

    // Until it shows and no page is coming or going (the page manager takes no command then).
    static void Idle(string path)
    {
        Until(() => Shown(path) && Program.Find("UI Root/PageManager").GetComponentsInChildren<BasePage>()
            .All(pg => pg.Status != QsElement.State.Entering && pg.Status != QsElement.State.Exiting), 5);
        Wait(0.1);
    }

    static void Press(string path)
    {
        Idle(path);
        Tap(path);
    }

    static int Purchases() { return GHWSDK.Calls.Count(c => c.StartsWith("SinglePurchase(diamond_60")); }

    // The menu's coin button opens the store on its coin tab: coins and a key bought with diamonds,
    // at the tables' prices, on both sides.
    [Fact]
    public void CoinsAndKeysAreBoughtWithDiamonds()
    {
        PlayerState p = SignIn("商人", 12345, 678, 15);
        Press(Menu + "Coin");
        Press(BuyCoins);
        Press(Store + "Tabs/Key");
        Press(Store + "Key/Grid/StoreItem(Clone)/Buy");

        Assert.True(Until(() => Text(Menu + "Key/Label") == "16", 5));
        Assert.Equal("22345", Text(Menu + "Coin/Label"));
        Assert.Equal("648", Text(Menu + "Diamond/Label"));
        Assert.Equal(new[] { 22345, 648, 16 }, new[] { p.Coins, p.Diamonds, p.Keys });
    }

    // Too few diamonds: the lack-of-diamonds tip opens, nothing changes, and its OK leads to the
    // store's recharge tab.
    [Fact]
    public void TooFewDiamondsOpenTheLackTipAndChangeNothing()
    {
        PlayerState p = SignIn("穷人", 12345, 5, 15);
        Press(Menu + "Coin");
        Press(BuyCoins);

        Assert.Equal("钻石不足", Text(Lack + "Title"));
        Assert.Equal(new[] { 12345, 5 }, new[] { p.Coins, p.Diamonds });
        Assert.Equal("12345", Text(Menu + "Coin/Label"));
        Press(Lack + "Yes");
        Assert.True(Shown(BuyDiamonds));
    }

    // Too few coins for a draw: the lack-of-coins tip offers the coin store's first trade, and its OK
    // buys it.
    [Fact]
    public void TooFewCoinsOpenTheQuickBuyOfCoins()
    {
        PlayerState p = SignIn("缺金币", 5000, 678, 15);
        Press(Pm + "HomePage/Lottery");
        Press(Store + "Lottery/Grid/LotteryItem(Clone)[0]/TenButton");
        Assert.Equal("金币不足", Text(Lack + "Title"));
        Assert.Equal("10000", Text(Lack + "Message1/BuyCount"));
        Press(Lack + "Yes");

        Assert.True(Until(() => Text(Menu + "Coin/Label") == "15000", 5));
        Assert.Equal(new[] { 15000, 658 }, new[] { p.Coins, p.Diamonds });
    }

    // A trade paid in real money goes to the SDK stand-in, which answers unpaid: no diamonds.
    [Fact]
    public void ARechargeIsAnsweredUnpaidAndAddsNoDiamonds()
    {
        PlayerState p = SignIn("充值者", 12345, 678, 15);
        Press(Menu + "Diamond");
        int before = Purchases();
        Press(BuyDiamonds);

        Assert.True(Until(() => Purchases() == before + 1, 5));
        Wait(1);
        Assert.Equal("678", Text(Menu + "Diamond/Label"));
        Assert.Equal(678, p.Diamonds);
    }

    // Only the server's balance counts: a purchase the SDK reports paid (this test's own call) and an
    // App Store receipt both leave the diamonds as they are; the receipt is not kept.
    [Fact]
    public void NoPaymentIsConfirmedByTheServer()
    {
        PlayerState p = SignIn("付款者", 12345, 678, 15);
        Press(Menu + "Diamond");
        GHWSDK.TestSetNextPaymentPaid();
        Press(BuyDiamonds);
        Assert.True(Until(() => QueryDiamondUpdater.Ins.QueryCount >= 1, 10));
        Wait(1);
        Assert.Equal("678", Text(Menu + "Diamond/Label"));

        StorePage.Ins.DoPayCheck(60, 50401, "receipt"); // as the App Store component reports a purchase
        Assert.True(Until(() => Shown("MessageBox/OK"), 5));
        Assert.Equal("", PlayerPrefs.GetString(AppStore.PayFileName + Player.Ins.OpenID));
        Assert.Equal(678, p.Diamonds);
        Assert.Equal(678, Player.Ins.Asset.Diamond.Number);
    }

    // With DisableRecharge in version.txt's flags (read at the app's first start) the store refuses
    // recharge and calls no SDK.
    [Fact]
    public void DisableRechargeClosesRecharge()
    {
        SignIn("禁充者", 12345, 678, 15);
        RuntimeGlobalVariables.IsRechargeOpen = false; // as PrepareGame sets it from the flags
        try
        {
            Press(Menu + "Diamond");
            int before = Purchases();
            Press(BuyDiamonds);

            Assert.True(Tip("Intradable"));
            Assert.Equal(before, Purchases());
        }
        finally
        {
            RuntimeGlobalVariables.IsRechargeOpen = true;
        }
    }

    // A VIP 1 player buys the level's gift (its price off, its rewards in); the VIP 2 gift's button
    // takes no touch.
    [Fact]
    public void AVipGiftOfThePlayersLevelIsBought()
    {
        const string V = Pm + "VIPInfoPage/Scroll/Grid/";
        PlayerState p = SignIn("贵宾", 12345, 678, 15, s => s.SetVip(1));
        Press(Menu + "Diamond");
        Press(Store + "Vip");
        Press(V + "V1/ButtonBuy");
        Assert.Equal("30", Text(Lack + "Message3/Cost"));
        Press(Lack + "Yes");

        Assert.True(Until(() => Text(Reward + "Any/Grid/RewardItem(Clone)[1]/LabelCount") == "20000", 5));
        Assert.Equal(new[] { 648, 32345, 5 }, new[] { p.Diamonds, p.Coins, p.Count(72001) });
        Assert.Equal(new[] { 648, 32345, 5 }, new[] { Player.Ins.Asset.Diamond.Number, Player.Ins.Asset.Coin.Number, Player.Ins.Asset.Count(72001) });
        Press(Reward + "Back");
        Press(Pm + "VIPInfoPage/Next");
        Press(V + "V2/ButtonBuy");
        Assert.False(Shown(Lack + "Title"));
    }

    // The activity page's VIP gift grid buys the level's gift too; the older detail page's arrow then
    // steps past the bought gift to the next one. (The activity page that holds them is another issue's:
    // they are opened here through the page manager.)
    [Fact]
    public void TheActivityPagesGiftGridBuysAGiftAndTheDetailSkipsIt()
    {
        PlayerState p = SignIn("贵宾二", 12345, 678, 15, s => s.SetVip(2));
        Idle(Menu + "Coin");
        var root = Program.Find("UI Root/PageManager");
        root.GetComponent<PageManager>().PushTo(root.GetComponentsInChildren<VipGiftPage>(true)[0], null);
        Press(Pm + "VipGift/Scroll/Grid/VipGiftGrid(Clone)[0]/GetAward");
        Press(Lack + "Yes");
        Assert.True(Until(() => p.VipGiftsBought.Contains(1), 5));
        Assert.Equal(648, p.Diamonds);

        Press(Reward + "Back");
        root.GetComponent<PageManager>().PushTo(root.GetComponentsInChildren<VipDetailCtrl>(true)[0], null);
        Press(Pm + "VipDetail/Right");
        Assert.True(Until(() => Text(Pm + "VipDetail/VipLevel") == "VIP2", 5));
        Assert.True(Shown(Pm + "VipDetail/GetAward"));
    }

    // The Lottery button opens the store's lottery tab: the due free ticket draws once for nothing,
    // then ten times for the table's price; what the page shows and the bag holds is the server's draw.
    [Fact]
    public void TheLotteryDrawsOnceForFreeThenTenTimes()
    {
        const string Item = Store + "Lottery/Grid/LotteryItem(Clone)[0]/";
        PlayerState p = SignIn("抽奖者", 200000, 678, 15);
        Press(Pm + "HomePage/Lottery");
        Assert.True(Until(() => Text(Item + "OnceCostLabel") == "免费", 5));
        Press(Item + "OnceButton");
        Assert.True(Until(() => Shown(Reward + "Once/Grid/RewardItem(Clone)"), 5));
        Assert.True(p.Coins >= 200000);
        Wait(1);
        Press(Reward + "AnotherTen");

        Assert.True(Until(() => Shown(Reward + "Tens/Grid/RewardItem(Clone)[9]"), 5));
        Assert.True(p.Coins < 200000);
        foreach (int id in new[] { 10001, 72001, 21001 })
            Assert.Equal(p.Count(id), Player.Ins.Asset.Count(id));
    }

    // A gift code from the settings page's exchange entry: its rewards, then "already used", and an
    // empty code the page refuses itself.
    [Fact]
    public void AGiftCodeIsTakenOnce()
    {
        Game.Codes["GIFT2024"] = "10002:100,72001:2";
        PlayerState p = SignIn("兑换者", 12345, 678, 15);
        Idle(Menu + "Coin");
        SystemSettingPage.Ins.PageManager.PushTo(SystemSettingPage.Ins, null); // the home page's Setting button belongs to the settings pages
        Press(Pm + "SystemSettingPage/Exchange");
        Type(Exchange + "Input", "GIFT2024");
        Press(Exchange + "OK");

        Assert.True(Until(() => Text(Reward + "Any/Grid/RewardItem(Clone)[0]/LabelCount") == "100", 5));
        Assert.Equal(new[] { 778, 2 }, new[] { p.Diamonds, p.Count(72001) });
        Press(Reward + "Back");
        Assert.True(Until(() => Text(Menu + "Diamond/Label") == "778", 5));
        Type(Exchange + "Input", "GIFT2024");
        Press(Exchange + "OK");
        Assert.True(Until(() => Tip("该礼品码已使用"), 5));
        Type(Exchange + "Input", "");
        Press(Exchange + "OK");
        Assert.True(Tip("请输入8位礼品码"));
        Assert.Equal(778, p.Diamonds);
    }
}
