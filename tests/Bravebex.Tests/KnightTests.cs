/*
 * Exercises the knight and pet pages of MainUI: buying, activating, levelling, star up, soul stone
 * activation and what signing in shows. Every test signs in a returning player shaped on the
 * server first, taps through the pages, and checks the labels, the server's PlayerState and
 * sometimes the client's IxvaZo.Player asset. Coin assertions are worked out from the starting
 * coins minus each table cost.
 */
using System.Linq;
using GameServer;
using Xunit;
using static HostRun;

// The knight and pet pages of MainUI against the stand-in server, as a player taps through them.
public class KnightTests
{
    /// <summary>
    /// Card has no index, so it reads whichever name card Program.Find resolves. The sign-in test
    /// indexes [0] for the knight and [1] for the pet.
    /// </summary>
    const string K = Pm + "KnightSelectPage/", I = Pm + "KnightInfoPage/", P = Pm + "PetSelectPage/",
        Card = "UI Root/NameCards/NameCard(Clone)/Container/", Show = Pm + "CharacterShowPage/";

    /// <summary>
    /// Takes the last space-separated word of an ability label as the number; int.Parse throws if
    /// it is not one.
    /// </summary>
    static int Ability(string label) { return int.Parse(label.Split(' ').Last()); }

    [Fact]
    public void TheHomePagesKnightAndPetButtonsOpenTheirPagesAndBackReturnsHome()
    {
        SignIn("骑士迷");
        Tap(Pm + "HomePage/KnightSelect");
        Assert.True(Until(() => Text(K + "KnightCountLabel") == "已拥有骑士 1"));
        Assert.Equal("见习骑士", Text(Card + "Name"));
        Tap(Pm + "MainUIMenu/Back");
        Tap(Pm + "HomePage/PetSelect");
        Assert.Equal("3000 金币 招募", Text(P + "Select/Button/Label"));
        Tap(Pm + "MainUIMenu/Back");
        Assert.True(Shown(Pm + "HomePage/KnightSelect"));
    }

    // Bought with coins, made active (the home page shows it), levelled up at its level table's cost.
    [Fact]
    public void AKnightIsBoughtMadeActiveAndLevelledUpAtItsTablesCost()
    {
        // 5400 coins cover the 5000 purchase and the 300 level. Field 101010 at 3 stars lets the
        // new knight become active.
        PlayerState p = SignIn("骑士团长", 5400, 0, 10, s => s.FieldStars[101010] = 3);
        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Next");
        Assert.Equal("重甲骑士", Text(Card + "Name"));
        // The first Select buys the knight and opens the show page. After Back, the second Select
        // makes it active.
        Tap(K + "Select/Button");
        Assert.True(Until(() => Shown(Show + "KnightTitle")));
        Tap(Show + "Back");
        Tap(K + "Select/Button");
        Assert.True(Until(() => Shown(Pm + "HomePage/Ability")));
        Assert.Equal("重甲骑士", Text(Card + "Name"));
        // The home page shows the client's FinalAbility for the knight, cut to an int.
        Assert.Equal(((int)IxvaZo.Player.Ins.Asset.GetObject<IxvaZo.KnightData>(20002).FinalAbility).ToString(), Text(Pm + "HomePage/Ability"));
        Assert.Equal(20002, p.ActiveKnight);

        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Detail/Details");
        int before = Ability(Text(I + "AbilityLabel"));
        Tap(I + "Details/CharNotFullLevel/LevelUp");
        // The label shows Lv2/5 while the server stores level 1, so the display is one above the
        // stored level.
        Assert.True(Until(() => Text(I + "LevelLabel") == "Lv2/5"));
        Assert.True(Ability(Text(I + "AbilityLabel")) > before);
        Assert.Equal("100", Text(Menu + "Coin/Label")); // 5400 - 5000 - 300, KnightLevel_20002's first row
        Assert.Equal(100, p.Coins);
        Assert.Equal(1, p.Knights[20002].Level);
    }

    [Fact]
    public void ALevelUpWithTooFewCoinsOpensTheLackTipAndChangesNothing()
    {
        // With 199 coins the level up is refused.
        PlayerState p = SignIn("穷骑士", 199);
        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Detail/Details");
        Tap(I + "Details/CharNotFullLevel/LevelUp");
        Assert.Equal("金币不足", Text("UI Root/LackTipBox/Body/Title"));
        // Nothing changes: the label stays Lv1/5, the coins stay 199 and the stored level stays 0.
        Assert.Equal("Lv1/5", Text(I + "LevelLabel"));
        Assert.Equal("199", Text(Menu + "Coin/Label"));
        Assert.Equal(0, p.Knights[20001].Level);
        Tap("UI Root/LackTipBox/Body/No");
    }

    // Another knight can be made active only once field 101010 is cleared.
    [Fact]
    public void AnotherKnightStaysInactiveUntilItsFieldIsCleared()
    {
        // Knight 20002 is owned, but FieldStars has no entry for field 101010.
        PlayerState p = SignIn("新骑士", setup: s => s.Knights[20002] = new PlayerState.Hero());
        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Next");
        Tap(K + "Select/Button");
        // Only a tip answers: the button stays, the server keeps 20001 active and the client's
        // active index stays 0.
        Assert.Equal("通关骑士试炼后解锁", Text("Globals/TipsBox/TipsItem(Clone)"));
        Assert.True(Shown(K + "Select/Button"));
        Assert.Equal(20001, p.ActiveKnight);
        Assert.Equal(0, IxvaZo.Player.Ins.Asset.ActiveKnightIndex);
    }

    [Fact]
    public void SoulStonesActivateAKnight()
    {
        // 25 soul stones against the 20 that activation needs, shown as "25/20".
        PlayerState p = SignIn("集石者", setup: s => s.Props[21003] = 25);
        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Prev");
        Assert.Equal("25/20", Text(K + "SoulStone/Count"));
        Tap(K + "SoulStone/Activate");
        Assert.True(Until(() => Shown(Show + "KnightTitle")));
        Assert.True(p.Knights.ContainsKey(20003));
        // 25 - 20 leaves 5.
        Assert.Equal(5, p.Props[21003]);
        Tap(Show + "Back");
        Assert.Equal("已拥有骑士 2", Text(K + "KnightCountLabel"));
    }

    // The star up pays the knight's soul stones; its page shares the screenshot through the SDK.
    [Fact]
    public void AStarUpPaysItsSoulStonesAndItsPageSharesTheScreen()
    {
        // The ten stones are all spent by the star up: Star becomes 1 and the count becomes 0.
        PlayerState p = SignIn("升星者", setup: s => s.Props[21001] = 10);
        Tap(Pm + "HomePage/KnightSelect");
        Tap(K + "Detail/Details");
        Tap(I + "Details/StarUp");
        Assert.True(Until(() => Text(Pm + "KnightStarUpPage/NameLabel") == "见习骑士"));
        Assert.Equal(1, p.Knights[20001].Star);
        Assert.Equal(0, p.Props[21001]);
        // Counts the Share calls made so far, since GHWSDK.Calls persists across tests in the
        // shared host. Only a rise counts as this page's share.
        int shared = GHWSDK.Calls.Count(c => c.StartsWith("Share("));
        Tap(Pm + "KnightStarUpPage/Share");
        Assert.True(Until(() => GHWSDK.Calls.Count(c => c.StartsWith("Share(")) > shared, 2));
        Tap(Pm + "KnightStarUpPage/Back");
        // Back on the info page, the knight's stones read 0/20.
        Assert.Equal("0/20", Text(I + "Details/SoulStoneCount"));
    }

    [Fact]
    public void APetIsBoughtMadeActiveAndLevelledUp()
    {
        PlayerState p = SignIn("驯龙者", 3500);
        Tap(Pm + "HomePage/PetSelect");
        // 3500 coins cover the 3000 recruit price and the 200 level.
        Tap(P + "Select/Button");
        Assert.True(Until(() => Shown(Show + "PetTitle")));
        Tap(Show + "Back");
        Tap(P + "Select/Button");
        // InUse appears once the pet is active.
        Assert.True(Until(() => Shown(P + "InUse")));
        Assert.Equal(30001, p.ActivePet);
        Tap(P + "Detail/Details");
        Tap(Pm + "PetInfoPage/LevelUp");
        Assert.True(Until(() => Text(Pm + "PetInfoPage/CurLevelLabel") == "Lv2/5"));
        Assert.Equal("300", Text(Menu + "Coin/Label")); // 3500 - 3000 - 200
        Assert.Equal(1, p.Pets[30001].Level);
    }

    // Signing in shows the knights, levels and pet that the server holds.
    [Fact]
    public void SigningInShowsTheServersKnightsAndPet()
    {
        SignIn("老骑士", setup: s =>
        {
            // Stored level 2 and star 1 show as Lv3 and StarLevel 1; the pet's stored level 1
            // shows as Lv2.
            s.Knights[20002] = new PlayerState.Hero { Level = 2, Star = 1 };
            s.ActiveKnight = 20002;
            s.Pets[30002] = new PlayerState.Hero { Level = 1 };
            s.ActivePet = 30002;
        });
        Assert.Equal("重甲骑士", Text("UI Root/NameCards/NameCard(Clone)[0]/Container/Name"));
        Assert.Equal("Lv3", Text("UI Root/NameCards/NameCard(Clone)[0]/Container/Level"));
        Assert.Equal("冰霜灵狐", Text("UI Root/NameCards/NameCard(Clone)[1]/Container/Name"));
        Assert.Equal("Lv2", Text("UI Root/NameCards/NameCard(Clone)[1]/Container/Level"));
        Assert.Equal(1, IxvaZo.Player.Ins.Asset.ActiveKnight.StarLevel);
    }
}
