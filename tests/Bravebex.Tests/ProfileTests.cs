using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static HostRun;

// The profile, settings, account, key and developer-overlay jobs through the home scene's pages
// against the stand-in server.
public class ProfileTests
{
    const string Info = Pm + "PlayerInfoPage/", Rename = Pm + "PlayerRenamePage/", Setting = Pm + "SystemSettingPage/", Account = Pm + "AccountManagePage/";

    static bool Tipped(string text)
    {
        return Until(() => EngineHost.RootObjects().SelectMany(r => r.GetComponentsInChildren<UILabel>()).Any(l => l.name == "TipsItem(Clone)" && l.text == text), 5);
    }

    static void OpenRename()
    {
        Tap(Pm + "HomePage/Portrait");
        Tap(Info + "Rename");
    }

    [Fact]
    public void AFreeNameIsTakenForTheRenameCostAndTheHomePageShowsIt()
    {
        SignIn("Percival", 100, 678);
        OpenRename();
        Type(Rename + "Input", "Galahad");
        Tap(Rename + "OK");

        Assert.True(Until(() => Shown(Info + "LabelName") && Text(Info + "LabelName") == "Galahad", 10));
        Assert.Equal("628", Text(Menu + "Diamond/Label")); // PlayerOptions: 10002:50
        Tap(Info + "Back");
        Assert.Equal("Galahad", Text(Pm + "HomePage/Name"));
    }

    [Fact]
    public void ANameAnotherPlayerHoldsIsRefusedByTheServerAndNothingIsPaid()
    {
        Game.AddTaken("Tristan");
        SignIn("Gawain", 100, 678);
        OpenRename();
        Type(Rename + "Input", "Tristan");
        Tap(Rename + "OK");

        Assert.True(Tipped("Duplicated"));
        Assert.Equal("678", Text(Menu + "Diamond/Label"));
        Assert.Equal("Gawain", IxvaZo.Player.Ins.NickName);
    }

    // The generated-name request has ids of its own: the portrait's would be answered with no name.
    [Fact]
    public void TheServersGeneratedNameFillsTheInput()
    {
        SignIn("Bors");
        OpenRename();
        Tap(Rename + "ServerRandom");

        Assert.True(Until(() => Text(Rename + "Input/Label") != "Bors", 10));
        Assert.Contains(Text(Rename + "Input/Label").Substring(0, 3), "勇敢的沉默的快乐的年轻的无畏的聪明的"); // a prefix of the name table
    }

    [Fact]
    public void ANewPortraitShowsOnTheHomePage()
    {
        SignIn("Kay");
        Tap(Pm + "HomePage/Portrait");
        Tap(Info + "Reicon");
        Tap(Pm + "PlayerReiconPage/Grid/PortraitLine(Clone)/PortraitItem(Clone)[3]");

        Assert.True(Until(() => Shown(Info + "Back"), 10));
        Tap(Info + "Back");
        Assert.Equal("portrait3", Program.Find(Pm + "HomePage/Portrait/Frame").GetComponent<UISprite>().spriteName);
    }

    // Music off and best graphics are saved; the settings' loader reads them back at the next start.
    [Fact]
    public void SettingsAreSavedAndReadBackAtTheNextStart()
    {
        SignIn("Lamorak");
        Tap(Pm + "HomePage/Setting");
        Tap(Setting + "Music");
        Tap(Setting + "BestGraphics");
        Tap(Setting + "CG");
        Wait(0.2);
        Assert.Equal("True", PlayerPrefs.GetString("BestGraphics"));
        Assert.Contains("CG.mp4", EngineHost.PlayedMovies);

        IxvaZo.SystemSetting.Ins.MusicOnOff = true; // as a new start holds it, before the config prefab wakes
        new GameObject("Configs").AddComponent<SettingsDataConf>();
        Assert.False(IxvaZo.SystemSetting.Ins.MusicOnOff);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Program.Find(Setting + "Music").GetComponent<UIToggle>().value);
        Tap(Setting + "Music");
        Tap(Setting + "BestGraphics");
    }

    // Binding is unavailable on the SDK stand-in; logging out goes back to Login and the game signs in again.
    [Fact]
    public void BindingIsUnavailableAndLogoutSignsInAgain()
    {
        SignIn("Ector");
        Tap(Pm + "HomePage/Setting");
        Tap(Setting + "Logout");
        Tap(Account + "Bind");
        Tap(Pm + "BindingAccountPage/Facebook");
        Assert.True(Tipped("Binding Failed."));

        Tap(Pm + "BindingAccountPage/Back");
        Tap(Setting + "Logout");
        int logins = GHWSDK.Calls.Count(c => c == "LoginWithAnonymous");
        Tap(Account + "Logout");
        Assert.True(Until(() => GHWSDK.Calls.Count(c => c == "LoginWithAnonymous") > logins && Text(Pm + "HomePage/Name") == "Ector", 30));
    }

    [Fact]
    public void KeysComeBackByTheServersClockAndTheMenuFollows()
    {
        GameServer.Game.KeyInterval = 1;
        try
        {
            SignIn("Pellinore", keys: 5);
            Assert.True(Until(() => int.Parse(Text(Menu + "Key/Label")) >= 7, 10));
        }
        finally { GameServer.Game.KeyInterval = 0; }
    }

    // The limit is the VIP level's MaxKey (VipLevelInfo, level 1: 25), as the menu shows it.
    [Fact]
    public void KeysComeBackUpToTheVipLevelsLimit()
    {
        GameServer.Game.KeyInterval = 1;
        try
        {
            var p = SignIn("Lamorak", keys: 23, setup: x => x.SetVip(1));
            Assert.True(Until(() => Text(Menu + "Key/Label") == "25", 10));
            Wait(2);
            Assert.Equal(25, p.Keys);
            Assert.Equal("/25", Text(Menu + "Key/Max"));
        }
        finally { GameServer.Game.KeyInterval = 0; }
    }

    // With EnableDevMode (version.txt's flag line, read at the first start) the ping readout
    // shows on a tap, the feedback button runs the self-check prefab and the socket is traced.
    [Fact]
    public void DevModeShowsThePingAndTheFeedbackButtonRunsTheSelfCheck()
    {
        SignIn("Dagonet");
        RuntimeGlobalVariables.IsDevModeEnable = true;
        try
        {
            Tap("UI Root/Ping");
            Assert.EndsWith("ms", Text("UI Root/Ping/Label"));
            Tap(Pm + "HomePage/Setting");
            Assert.True(Shown(Setting + "DebugInfo"));
            Tap(Setting + "Feedback");
            Assert.True(Until(() => (Text("RuntimeSelfCheck(Clone)/Label") ?? "").Contains("Check complete"), 5));
            Tap("RuntimeSelfCheck(Clone)/Return");
            Assert.False(Shown("RuntimeSelfCheck(Clone)"));
            Assert.True(Until(() => File.Exists(Path.Combine(Application.persistentDataPath, "socket.log")), 5)); // ErrorLogger's socket trace
        }
        finally { RuntimeGlobalVariables.IsDevModeEnable = false; }
    }
}
