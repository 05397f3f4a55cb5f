/*
 * Drives the bag, equipment upgrade, sell, combine and gem pages of MainUI with HostRun's taps.
 * Each test signs in a returning player after shaping the server's PlayerState: its pieces, props
 * and coins. It then checks both the page labels and the state the server holds, so every change
 * has to reach the screen and the server alike. Press wraps Tap with a wait for the path to appear
 * and a short settle. Without it, taps sent during a page move would be dropped.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static HostRun;

// The bag, the equipment and gem pages of MainUI against the stand-in server, as a player taps through them.
public class EquipTests
{
    /// <summary>
    /// These paths are built on Pm, so they only resolve while the page is active under the page
    /// manager. Cell and Tips carry no index, so they read whichever match Program.Find resolves.
    /// The tests rely on this only where a single item or tip is shown.
    /// </summary>
    const string I = Pm + "KnightInfoPage/", Bag = Pm + "PropBagPage/", Up = Pm + "EquipUpgradePage/", PutOn = Pm + "EquipPutOnPage/Selected/PutOn",
        Combine = Bag + "PropBlock/CombineBlockGo/Combine", Dialog = Pm + "CombineDialog/", Result = Pm + "CombineResultPage/",
        Cell = Bag + "Window/Grid/PropRow(Clone)/PropItem(Clone)/", Tips = "Globals/TipsBox/TipsItem(Clone)";

    // Taps once it shows and the pages have settled (the page manager takes no command while they move).
    static void Press(string path)
    {
        // The message names the path, so a timeout says which control never appeared. The 5
        // seconds cap how long a missing page can stall a test.
        Assert.True(Until(() => Shown(path), 5), "not shown: " + path);
        Wait(0.3);
        Tap(path);
    }

    /// <summary>
    /// Returns the UISprite's sprite name, which the tests compare with names built from ids, such
    /// as "Equip_52001".
    /// </summary>
    static string Sprite(string path) { return Program.Find(path).GetComponent<UISprite>().spriteName; }

    /// <summary>
    /// Takes the last space-separated word of the ability label as the number. For example, a label
    /// ending in " 1234" gives 1234. int.Parse throws if that word is not a number.
    /// </summary>
    static int Ability() { return int.Parse(Text(I + "AbilityLabel").Split(' ').Last()); }

    /// <summary>
    /// Opens the info page of the knight that the knight select page shows, then switches to the
    /// given tab.
    /// </summary>
    static void KnightDetails(string tab)
    {
        Press(Pm + "HomePage/KnightSelect");
        Press(Pm + "KnightSelectPage/Detail/Details");
        Press(I + tab);
    }

    [Fact]
    public void AnEquipmentPutOnRaisesTheKnightsAbilityAndTakenOffLowersIt()
    {
        // The piece is only in the bag, so the first equipment slot starts empty.
        PlayerState p = SignIn("装备者", setup: s => s.AddEquip(51001));
        KnightDetails("EquipsTab");
        int before = Ability();
        Press(I + "Equips/EquipPreviewOff/PutOn");
        Press(PutOn);
        Assert.True(Until(() => Shown(I + "Equips/EquipPreviewOn/TakeOff")));
        Assert.True(Ability() > before);
        // Equips[0] holds the id of the piece in the first slot, and -1 marks it empty, as the
        // take-off check shows.
        Assert.Equal(51001, p.Knights[20001].Equips[0]);
        Press(I + "Equips/EquipPreviewOn/TakeOff");
        Assert.True(Until(() => Shown(I + "Equips/EquipPreviewOff/PutOn")));
        // Taking the piece off must bring the ability back exactly to the value read before it was
        // put on.
        Assert.Equal(before, Ability());
        Assert.Equal(-1, p.Knights[20001].Equips[0]);
    }

    // With no material the page refuses; auto select takes the two of lower quality: 30 + 30 recycled
    // experience, 40 of it for the first level (EquipLevel's 20, times 2), at 200 coins (100 times 2).
    [Fact]
    public void AnUpgradeTakesItsMaterialsExperienceAsTheGrowTableGives()
    {
        PlayerState p = SignIn("强化者", 1000, setup: s => { s.AddEquip(51002); s.AddEquip(51001); s.AddEquip(52001); });
        Press(Pm + "HomePage/Props");
        Press(Bag + "EquipBlock/EquipUpgradeGo/Upgrade");
        // Upgrade with no material only shows the tip. All three pieces are still held, so nothing
        // was consumed.
        Press(Up + "Upgrade");
        Assert.Equal("请至少选择一件材料", Text(Tips));
        Assert.Equal(3, p.Equips.Count);
        Press(Up + "AutoSelect");
        // Auto select puts 52001 in the first recycle slot, one of the two lower-quality pieces.
        Assert.Equal("Equip_52001", Sprite(Up + "Recycle/Slot1"));
        Press(Up + "Upgrade");
        Assert.True(Until(() => Text(Up + "EquipLevelLabel") == "2/5"));
        // Only 51002 remains, at stored level 1 with 20 experience: 30 + 30 = 60 recycled, minus
        // 40 for the level, leaves 20. The page shows stored level 1 as "2/5".
        Assert.Equal(new[] { 51002, 1, 20 }, p.Equips.SelectMany(e => new[] { e.Id, e.Level, e.Exp }));
        // 1000 coins minus the 200 cost leaves 800. This is checked both on the server and in the
        // menu's coin label.
        Assert.Equal(800, p.Coins);
        Assert.Equal("800", Text(Menu + "Coin/Label"));
    }

    // Five fragments and 500 coins make the equipment they belong to; two gems make the next one.
    [Fact]
    public void FragmentsCombineIntoAnEquipmentAndTwoGemsIntoTheNext()
    {
        // Six fragments and three gems leave one of each after a five-fragment and a two-gem
        // combine. Coins stay at SignIn's default of 12345.
        PlayerState p = SignIn("合成者", setup: s => { s.Props[61002] = 6; s.Props[71001] = 3; });
        Press(Pm + "HomePage/Props");
        Press(Bag + "Tabs/FragmentsTab");
        Press(Combine);
        Press(Dialog + "OK");
        Assert.True(Until(() => Text(Result + "ToName") == "精钢剑"));
        Assert.Equal(51002, p.Equips.Single().Id);
        // The combine takes five of the six fragments and 500 of the 12345 coins.
        Assert.Equal(new[] { 1, 12345 - 500 }, new[] { p.Props[61002], p.Coins });
        Press(Result + "OK");
        Press(Bag + "Tabs/GemsTab");
        Press(Combine);
        Press(Dialog + "OK");
        Assert.True(Until(() => Text(Result + "ToName") == "高级红宝石"));
        // Three gems minus two leaves one 71001 and adds one 71002.
        Assert.Equal(new[] { 1, 1 }, new[] { p.Count(71001), p.Count(71002) });
        // The client's own Asset must hold the new gem too, not only the server.
        Assert.Equal(1, IxvaZo.Player.Ins.Asset.Count(71002));
    }

    [Fact]
    public void TooFewFragmentsShowWhatIsLackingAndCombineNothing()
    {
        // Four fragments, one short of the five a combine needs.
        PlayerState p = SignIn("缺碎片", setup: s => s.Props[61002] = 4);
        Press(Pm + "HomePage/Props");
        Press(Bag + "Tabs/FragmentsTab");
        Press(Combine);
        Assert.Equal("精钢剑碎片不足", Text(Tips));
        // The confirm dialog never opens, and the server's count stays at 4.
        Assert.False(Shown(Dialog + "OK"));
        Assert.Equal(4, p.Props[61002]);
    }

    // A rare piece (colour grade 3) is sold on its own page for its table price.
    [Fact]
    public void ASoldEquipmentGivesItsTablePrice()
    {
        PlayerState p = SignIn("出售者", setup: s => s.AddEquip(51002));
        Press(Pm + "HomePage/Props");
        Press(Bag + "EquipBlock/EquipSellGo/Sell");
        // The sell page shows the table price before selling. 12345 + 800 = 13145 is the balance
        // expected after.
        Assert.Equal("800", Text(Pm + "EquipSellPage/CoinCostLabel"));
        Press(Pm + "EquipSellPage/OK");
        Assert.True(Until(() => Text(Menu + "Coin/Label") == "13145"));
        Assert.Equal(13145, p.Coins);
        Assert.Empty(p.Equips);
    }

    [Fact]
    public void AGemGoesIntoASlotAndBackToTheBag()
    {
        // Two gems, so one stays in the bag while the other sits in the slot.
        PlayerState p = SignIn("镶嵌者", setup: s => s.Props[71001] = 2);
        KnightDetails("GemsTab");
        int before = Ability();
        Press(I + "Gems/GemPreviewOff/PutOn");
        Press(PutOn);
        Assert.True(Until(() => Shown(I + "Gems/GemPreviewOn/TakeOff")));
        // The slot holds the gem's id and the bag count drops from 2 to 1. Taking it off restores
        // -1 and 2.
        Assert.Equal(new[] { 71001, 1 }, new[] { p.Knights[20001].Gems[0], p.Count(71001) });
        Assert.True(Ability() > before);
        Press(I + "Gems/GemPreviewOn/TakeOff");
        Assert.True(Until(() => Shown(I + "Gems/GemPreviewOff/PutOn")));
        Assert.Equal(new[] { -1, 2 }, new[] { p.Knights[20001].Gems[0], p.Count(71001) });
    }

    // Each tab lists what the player holds of its kind; a fragment's source battle opens its details.
    [Fact]
    public void TheBagsTabsListTheHoldingsAndWhereToGetLeadsToTheBattle()
    {
        // One holding of each kind gives each tab a known first sprite. The two fragments give the
        // "拥有 2 个" count checked below.
        SignIn("收藏家", setup: s => { s.AddEquip(52001); s.Props[71001] = 1; s.Props[61002] = 2; s.Props[21001] = 3; s.Props[72001] = 4; });
        Press(Pm + "HomePage/Props");
        Assert.Equal("Equip_52001", Sprite(Cell + "PropSprite"));
        // tabs and sprites are paired by index. Each tab gets 2 seconds for its cell to show the
        // matching sprite.
        string[] tabs = { "Gems", "Fragments", "SoulStones", "Materials" }, sprites = { "Gem_71001", "Fragment_51002", "SoulStone_20001", "WipeOutCard" };
        for (int i = 0; i < tabs.Length; i++)
        {
            Press(Bag + "Tabs/" + tabs[i] + "Tab");
            Assert.True(Until(() => Sprite(Cell + "PropSprite") == sprites[i], 2), tabs[i]);
        }
        Press(Bag + "Tabs/FragmentsTab");
        Press(Bag + "PropBlock/Preview/PreviewTarget");
        Assert.Equal("拥有 2 个", Text(Pm + "PropPickPage/PropNums"));
        // The fragment's source field opens that battle's detail page, checked by its title.
        Press(Pm + "PropPickPage/Clip/Grid/FieldItem(Clone)");
        Assert.True(Until(() => Text(Pm + "BattleDetailPage/Title") == "村外小路"));
    }

    // A lottery reward's tile opens the item's info page, with the count the player holds.
    [Fact]
    public void ARewardsTileOpensTheItemsInfoPage()
    {
        SignIn("看宝者", 200000);
        Press(Pm + "HomePage/Lottery");
        // The draw starts only once the first lottery's single draw reads as free.
        Assert.True(Until(() => Text(Pm + "StorePage/Lottery/Grid/LotteryItem(Clone)[0]/OnceCostLabel") == "免费", 5));
        Press(Pm + "StorePage/Lottery/Grid/LotteryItem(Clone)[0]/OnceButton");
        // Lets the reward page finish opening before its tile is pressed.
        Wait(1);
        Press(Pm + "LotteryRewardPage/Once/Grid/RewardItem(Clone)");
        // The name is read from the tile, because the draw decides what the reward is.
        string name = Text(Pm + "LotteryRewardPage/Once/Grid/RewardItem(Clone)/LabelName");
        Assert.True(Until(() => Text(Pm + "PropInfoPage/Prop/PropName") == name, 5));
        // Only the prefix is checked, since the count held depends on the draw.
        Assert.StartsWith("拥有 ", Text(Pm + "PropInfoPage/Prop/PropNum"));
    }

    // Signing in shows the pieces and gems the server holds in the knight's slots; a worn piece is not for sale.
    [Fact]
    public void SigningInShowsTheServersEquipmentAndGemsAndAWornPieceIsNotSold()
    {
        PlayerState p = SignIn("老装备", setup: s =>
        {
            PlayerState.Equip e = s.AddEquip(51002);
            e.Level = 2;
            // The slot refers to the stored piece by both its id and its instance e.Ins. Gem 71001
            // fills the first gem slot, with no gem added to the bag.
            s.Knights[20001].Equips[0] = 51002; s.Knights[20001].EquipIns[0] = e.Ins; s.Knights[20001].Gems[0] = 71001;
        });
        KnightDetails("EquipsTab");
        // Stored level 2 shows as "Lv3", one above, as on the upgrade page.
        Assert.Equal("Lv3", Text(I + "Equips/Slot0/LevelLabel"));
        Press(I + "GemsTab");
        Assert.Equal("Gem_71001", Sprite(I + "Gems/Slot0/EquipSprite"));
        // Two Backs leave the info page and then the knight select page, returning to the home
        // page.
        Press(Pm + "MainUIMenu/Back");
        Press(Pm + "MainUIMenu/Back");
        Press(Pm + "HomePage/Props");
        // A worn piece's bag cell names the knight wearing it.
        Assert.Equal("见习骑士", Text(Cell + "WearByGo/WearByLabel"));
        Press(Bag + "EquipBlock/EquipSellGo/Sell");
        // The sell is refused with a tip, and the server still holds the piece.
        Assert.Equal("穿戴中的装备不能出售", Text(Tips));
        Assert.Single(p.Equips);
    }
}
