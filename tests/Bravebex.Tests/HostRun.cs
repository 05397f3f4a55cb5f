using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The host's scenes against the stand-in server, driven as a player drives them. One server and
// one host serve the whole test run (the game's state is static, as in the app); each SignIn is a
// new device, so the server binds it to the returning player that the test made (Register: a new
// player; Login on the same device: the last one again).
public static class HostRun
{
    public const string Pm = "UI Root/PageManager/Active/", Menu = Pm + "MainUIMenu/Content/";
    static Server s_Server;
    static string s_Url;
    static bool s_SignedInOnce;

    public static Game Game { get { Start(); return s_Server.Game; } }
    public static Server Server { get { Start(); return s_Server; } }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string SourceFolder([CallerFilePath] string here = "") { return Path.GetDirectoryName(here); }

    static void Start()
    {
        if (s_Server != null) return;
        int http = FreePort(), tcp = FreePort();
        s_Url = "http://127.0.0.1:" + http;
        s_Server = Server.Start(http, tcp, "1.0.0");
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + s_Server.ProxyPort); // the run's setting for the launcher's addresses
        Scenes.ToolHttpPort = http; Scenes.ToolTcpPort = tcp; // the tools' scenes point at this server
        string data = Path.Combine(Path.GetTempPath(), "bravebex-test-" + Guid.NewGuid().ToString("N"));
        Program.Setup(data, Path.Combine(SourceFolder(), "..", "..", "Bravebex", "Resources"));
    }

    // Runs frames until done() or the time is up; the settings file's server is moved to this one.
    public static bool Until(Func<bool> done, double seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            double now = clock.Elapsed.TotalSeconds;
            EngineHost.Step((float)Math.Min(now - last, 0.1));
            last = now;
            if (GameMeta.BundleServer.Length > 0 && GameMeta.BundleServer != s_Url)
            {
                GameMeta.BundleServer = GameMeta.SplitBundleServer = s_Url;
                GameMeta.HttpLogServer = s_Url + "/log";
            }
            Thread.Sleep(5);
        }
        return true;
    }

    public static void Wait(double seconds) { Until(() => false, seconds); }

    // A scene loaded by name, as the host's `load` does.
    public static void Load(string scene)
    {
        Start();
        Program.Command("load " + scene);
        Wait(0.1);
        Assert.Equal(scene, Application.loadedLevelName);
    }

    public static string Text(string path)
    {
        var go = Program.Find(path);
        return go != null && go.GetComponent<UILabel>() != null ? go.GetComponent<UILabel>().text : null;
    }

    public static bool Shown(string path) { return Program.Find(path) != null; }

    // Taps (or types into) what a player would, then lets a few frames run for the page to follow.
    public static void Tap(string path)
    {
        if (!Shown(path)) throw new InvalidOperationException("nothing to tap at " + path);
        Program.Command("tap " + path);
        Wait(0.3);
    }

    public static void Type(string path, string text) { Program.Command("type " + path + " " + text); }

    // Signs a returning player in on a new device and waits for the home page; setup shapes the
    // player the server holds first.
    public static PlayerState SignIn(string name = "老玩家", int coins = 12345, int diamonds = 678, int keys = 15, Action<PlayerState> setup = null)
    {
        PlayerState p = Game.AddReturning(name, coins, diamonds, keys);
        if (setup != null) setup(p);
        Login(true, () => Text(Pm + "HomePage/Name") == name && Text(Menu + "Coin/Label") == coins.ToString());
        Wait(0.3); // the page manager drops a command within a few frames of the last (the home page's push)
        return p;
    }

    // A new player on a new device: signs in, registers the name, and waits for the guided first battle's scene.
    public static void Register(string name)
    {
        const string Box = Pm + "AccountLobbyPage/RegisterBox/";
        bool typed = false;
        Login(true, () =>
        {
            if (!typed && Shown(Box + "OK")) { typed = true; Type(Box + "Input", name); Program.Command("tap " + Box + "OK"); }
            return Application.loadedLevelName == "MainGame";
        });
    }

    // Signs in (again, on the same device unless a new one) until done().
    public static void Login(bool newDevice, Func<bool> done)
    {
        Start();
        if (newDevice) PlayerPrefs.SetString("GHWSDK.GuestUserId", ""); // a new device: the SDK makes a new guest
        const string Next = Pm + "SysAnnouncementPage/Next", SignInButton = Pm + "AccountLobbyPage/SignIn";
        if (!s_SignedInOnce && Application.loadedLevelName != "Start" && Application.loadedLevelName != "Login")
            Application.LoadLevel("Start"); // a test that loaded a scene of its own came first: the game starts again
        if (s_SignedInOnce)
        {
            PageManager.ReLogin();
            Until(() => !Shown(Pm + "HomePage/Name"), 10); // the last player's home page goes first
        }
        bool announced = false, tapped = false;
        Until(() =>
        {
            if (Shown(Next)) { announced = true; Program.Command("tap " + Next); }
            else if (announced && !tapped && Shown(SignInButton)) { tapped = true; Program.Command("tap " + SignInButton); }
            return done();
        }, 60);
        s_SignedInOnce = true;
    }
}
