using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static HostRun;

// New content: the Login scene's bundle of tables, and the update launcher with the asset loader.
public class UpdateTests
{
    static readonly string Tables = GameServer.Tables.Folder, TextFolder = Path.Combine(Tables, "..", "Text");

    // The first scene has read the game's settings.
    static void Started() { Until(() => GameMeta.BundleServer.Length > 0); }

    // The Login scene as at a new start of the app: it checks the version and syncs the bundles again.
    static void NewStart()
    {
        Started();
        typeof(AccountLobbyPage).GetField("_AnnouncementDisplayed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PageManager.ReLogin();
    }

    // Leaves the game as at a first start, its announcements up, for the next sign-in.
    static void Settle()
    {
        NewStart();
        Until(() => Shown(Pm + "SysAnnouncementPage/Next"));
    }

    [Fact]
    public void AServedTableBundleIsWhatTheTablesRead()
    {
        // A header the loaders skip is changed, so the tables the rest of the run reads stay the same.
        string changed = Path.Combine(Path.GetTempPath(), "bx-tables-" + Path.GetRandomFileName());
        Directory.CreateDirectory(changed);
        File.WriteAllText(Path.Combine(changed, "VipLevelInfo.csv"), File.ReadAllText(Path.Combine(Tables, "VipLevelInfo.csv")).Replace(",钥匙上限,", ",钥匙的上限,"));
        Server.ServeTables(new[] { Tables, TextFolder, changed });
        try
        {
            Settle();
            Assert.Contains("钥匙的上限", Program.Obj("~/Configs/Vip").GetComponent<VipLevelInfoConf>().m_OptionsCsv.text);
        }
        finally
        {
            Server.ServeNoTables();
            DynamicTextAsset.Initialize(null);
        }
    }

    // A download that isn't the bundle listed (another CRC and MD5) is refused, and the box says why.
    [Fact]
    public void ABundleNotMatchingItsListingIsRefused()
    {
        Server.ServeTables(new[] { Tables, TextFolder });
        Server.Damaged.Add("DynamicTextAsset.unity3d");
        try
        {
            NewStart();
            Assert.True(Until(() => (Text("MessageBox/Text") ?? "").Contains("CRC Mismatch"), 20));
        }
        finally
        {
            Server.Damaged.Clear();
            Server.ServeNoTables();
        }
        Settle();
    }

    static string Package { get { return Path.Combine(Application.persistentDataPath, "4_android"); } }

    // The player's data as at the first start.
    static void Fresh()
    {
        File.Delete(Path.Combine(Application.persistentDataPath, "version_android.txt"));
        if (Directory.Exists(Package)) Directory.Delete(Package, true);
    }

    // A new start of the app in the launcher's scene (the last start's statics gone): the tips it
    // shows, each once, until done.
    static List<string> Launch(Func<bool> done)
    {
        Started();
        GameObject last = Program.Find("logic");
        GHVersionUpdate.process = GHVersionUpdate.Process.None;
        Program.Command("load Launcher");
        Until(() => Program.Find("logic") != last);
        GHVersionUpdate.m_ForceToQuit = false; // the last scene's launcher set it as it was destroyed
        var tips = new List<string>();
        Assert.True(Until(() =>
        {
            string tip = (Text("logic/Tip") ?? "").TrimEnd('.');
            if (tips.Count == 0 || tips[tips.Count - 1] != tip) tips.Add(tip);
            return done();
        }), string.Join("|", tips) + " " + GHVersionUpdate.process);
        return tips;
    }

    static bool Ended() { return GHVersionUpdate.process == GHVersionUpdate.Process.End && (Text("logic/Tip") ?? "").StartsWith("更新完成"); }

    [Fact]
    public void TheLauncherStoresTheChangedFileAndTheAssetLoaderShowsIt()
    {
        Server.Down.Clear();
        Fresh();
        List<string> tips = Launch(Ended);
        Assert.Contains("检查本地文件", tips);
        Assert.Contains("对比文件版本号", tips);

        Tap("ShowLogo");
        UITexture logo = Program.Find("Logo").GetComponent<UITexture>();
        Assert.True(Until(() => logo.mainTexture != null, 5));
        Assert.Equal(4, logo.mainTexture.width); // the server's, not the shipped 2x2

        DateTime stored = File.GetLastWriteTimeUtc(Path.Combine(Package, "Texture_logo.assetbundle"));
        Launch(Ended);
        Assert.Equal(stored, File.GetLastWriteTimeUtc(Path.Combine(Package, "Texture_logo.assetbundle")));
        Settle();
    }

    // With the version server or the version check stopped the launcher can't go on; it tries again until the server is back.
    [Fact]
    public void WithTheVersionServerStoppedTheLauncherCannotConnectUntilItIsBack()
    {
        Server.Down.Add("updates.example");
        Fresh();
        try
        {
            Launch(() => (Text("logic/Tip") ?? "").StartsWith("无法连接服务器"));
        }
        finally
        {
            Server.Down.Clear();
        }
        Assert.True(Until(Ended, 10));

        // With the version check stopped its failure shows at once, not at the check's 15-second time-out.
        Server.Down.Add("versioncheck.example");
        Fresh();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            Launch(() => (Text("logic/Tip") ?? "").StartsWith("更新出错"));
        }
        finally
        {
            Server.Down.Clear();
        }
        Assert.True(clock.Elapsed.TotalSeconds < 10);
        Assert.True(Until(Ended, 10));
        Settle();
    }
}
