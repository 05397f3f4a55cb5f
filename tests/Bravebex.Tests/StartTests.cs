using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartTests
{
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string SourceFolder([CallerFilePath] string here = "") { return Path.GetDirectoryName(here); }

    static string Text(string path)
    {
        var go = GameObject.Find(path);
        return go != null ? go.GetComponent<UILabel>().text : null;
    }

    // The host's scenes against the stand-in server: a returning player signs in and reaches the
    // home page, whose labels show what the server holds.
    [Fact]
    public void AReturningPlayerReachesTheHomePageWithTheServersCoins()
    {
        int http = FreePort(), tcp = FreePort();
        string url = "http://127.0.0.1:" + http;
        using (var server = GameServer.Server.Start(http, tcp, "1.0.0"))
        {
            server.Game.AddReturning("老玩家", 12345, 678, 15);
            string data = Path.Combine(Path.GetTempPath(), "bravebex-test-" + Guid.NewGuid().ToString("N"));
            Program.Setup(data, Path.Combine(SourceFolder(), "..", "..", "003_Bravebex", "Resources"));
            const string Pm = "UI Root/PageManager/Active/", Next = Pm + "SysAnnouncementPage/Next", SignIn = Pm + "AccountLobbyPage/SignIn", Menu = Pm + "MainUIMenu/Content/";
            bool announced = false, signedIn = false;
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (clock.Elapsed.TotalSeconds < 60 && Text(Menu + "Coin/Label") != "12345")
            {
                double now = clock.Elapsed.TotalSeconds;
                EngineHost.Step((float)Math.Min(now - last, 0.1));
                last = now;
                if (GameMeta.BundleServer.Length > 0 && GameMeta.BundleServer != url)   // the settings file's server, moved to this one
                {
                    GameMeta.BundleServer = GameMeta.SplitBundleServer = url;
                    GameMeta.HttpLogServer = url + "/log";
                }
                if (GameObject.Find(Next) != null) { announced = true; Program.Command("tap " + Next); }
                else if (announced && !signedIn && GameObject.Find(SignIn) != null) { signedIn = true; Program.Command("tap " + SignIn); }
                Thread.Sleep(15);
            }
            NetManager.Instance().Shutdown();
            Directory.Delete(data, true);

            Assert.True(signedIn);
            Assert.Equal("老玩家", Text(Pm + "HomePage/Name"));
            Assert.Equal("12345", Text(Menu + "Coin/Label"));
            Assert.Equal("678", Text(Menu + "Diamond/Label"));
            Assert.Equal("15", Text(Menu + "Key/Label"));
        }
    }
}
