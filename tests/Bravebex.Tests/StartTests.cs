using Xunit;
using static HostRun;

public class StartTests
{
    // The host's scenes against the stand-in server: a returning player signs in and reaches the
    // home page, whose labels show what the server holds.
    [Fact]
    public void AReturningPlayerReachesTheHomePageWithTheServersCoins()
    {
        SignIn("老玩家", 12345, 678, 15);

        Assert.Equal("老玩家", Text(Pm + "HomePage/Name"));
        Assert.Equal("12345", Text(Menu + "Coin/Label"));
        Assert.Equal("678", Text(Menu + "Diamond/Label"));
        Assert.Equal("15", Text(Menu + "Key/Label"));
    }

    // Signing in again (a new device: another returning player) goes through the game's relogin.
    [Fact]
    public void SigningInAgainShowsTheOtherPlayer()
    {
        SignIn("老玩家", 12345, 678, 15);
        SignIn("第二位", 222, 33, 4);

        Assert.Equal("第二位", Text(Pm + "HomePage/Name"));
        Assert.Equal("33", Text(Menu + "Diamond/Label"));
    }
}
