// Stands in for the game's bundle server and game server.
// HTTP: the files it made (Updates.cs), else the files under www/ (version.txt, announcements,
// bundles.txt), with {VERSION}, {HTTP} and {TCP} filled in; POST /log is taken and dropped. An HTTP
// proxy hands it the requests for the launcher's fixed addresses. TCP: the game's packet format, read
// with the game's own decoder and written with its own encoder, answered by Game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public partial class Server : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        readonly TcpListener tcp, proxy;
        readonly string www = Path.Combine(AppContext.BaseDirectory, "www"), version;
        readonly int httpPort, tcpPort;
        public readonly Game Game = new Game();
        public string Flags = ""; // the flags line of version.txt (e.g. "DisableRecharge EnableExchange")

        public readonly int ProxyPort;

        // A proxy port of 0 takes a free one.
        public static Server Start(int httpPort, int tcpPort, string version, int proxyPort = 0)
        {
            return new Server(httpPort, tcpPort, version, proxyPort);
        }

        Server(int httpPort, int tcpPort, string version, int proxyPort)
        {
            this.httpPort = httpPort; this.tcpPort = tcpPort; this.version = version;
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            tcp.Start();
            proxy = new TcpListener(IPAddress.Loopback, proxyPort);
            proxy.Start();
            ProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port;
            PublishLauncher();
            Background(ServeHttp);
            Background(() => Accept(tcp, Serve));
            Background(() => Accept(proxy, Forward));
        }

        static void Background(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            http.Close();
            tcp.Stop();
            proxy.Stop();
        }

        void ServeHttp()
        {
            while (http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); } catch (Exception) { return; }
                var req = ctx.Request;
                var rsp = ctx.Response;
                string file = Path.Combine(www, req.Url.AbsolutePath.TrimStart('/'));
                byte[] body = Made(req.Url.AbsolutePath) ?? new byte[0], split;
                if (body.Length > 0)
                    Console.WriteLine("http " + req.HttpMethod + " " + req.Url.AbsolutePath);
                else if (req.HttpMethod == "POST" && req.Url.AbsolutePath == "/log")
                    rsp.StatusCode = 200;
                else if (req.HttpMethod == "GET" && (split = SplitBundle.File(req.Url.AbsolutePath)) != null)
                    body = split;
                else if (req.HttpMethod == "GET" && File.Exists(file))
                    body = Encoding.UTF8.GetBytes(File.ReadAllText(file)
                        .Replace("{VERSION}", version)
                        .Replace("{HTTP}", "127.0.0.1:" + httpPort)
                        .Replace("{TCP}", "127.0.0.1:" + tcpPort)
                        .Replace("{FLAGS}", Flags));
                else
                    rsp.StatusCode = 404;
                rsp.ContentType = "text/plain; charset=utf-8";
                rsp.ContentLength64 = body.Length;
                rsp.OutputStream.Write(body, 0, body.Length);
                rsp.Close();
            }
        }

        // Each connection of the listener is served on a thread of its own.
        static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                Background(() => serve(client));
            }
        }

        // One connection: bytes go into the game's cycle buffer, its decoder hands each whole pack
        // to the connection, whose reply goes out through the game's C++-server encoder, or the
        // Java server's when the first packet has no flag byte after its length (a '{' there).
        void Serve(TcpClient client)
        {
            var conn = new Connection(Game);
            INetDecoder decoder = null;
            INetEncoder encoder = null;
            QsCycleBuffer received = QsCycleBuffer.Allocate(QsBaseNet.MAX_PACK_LEN * 2);
            byte[] chunk = new byte[8192];
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    var read = stream.ReadAsync(chunk, 0, chunk.Length);
                    while (true)
                    {
                        if (read.Wait(100)) // else a held reply may fall due
                        {
                            int n = read.Result;
                            if (n == 0) break;
                            received.WriteBytes(chunk, n);
                            if (decoder == null && received.GetBufferLength() > 4)
                            {
                                byte[] head = new byte[5];
                                received.AccessBytes(head, 5);
                                decoder = head[4] == '{' ? new QsJsonDecoder(conn) : (INetDecoder)new QsNewDecompress(conn);
                                encoder = head[4] == '{' ? new QsJsonEncoder() : new QsJsonNewEncoder();
                            }
                            if (decoder != null) decoder.Decoder(received);
                            read = stream.ReadAsync(chunk, 0, chunk.Length);
                        }
                        foreach (QsEvent reply in conn.TakeReplies())
                        {
                            QsWriteBuffer sent = new QsWriteBuffer(1024);
                            encoder.Encoder(reply, sent);
                            byte[] bytes;
                            sent.AccessBytes(out bytes);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (Exception e) { Console.WriteLine("connection closed: " + e.Message); } // e.g. the client went away
            }
        }

        static System.Collections.Generic.IEnumerable<string[]> Pairs(string list)
        {
            foreach (string pair in list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) yield return pair.Split(':');
        }

        public static int Main(string[] args)
        {
            int httpPort = 18080, tcpPort = 18081, proxyPort = 18082;
            var tables = new List<string>();
            var down = new List<string>();
            var damaged = new List<string>();
            string version = "1.0.0";
            string returning = null, taken = "勇者", props = "", stars = "", flags = "", equips = "", ranked = ""; // the returning player's props ("72001:2,...") and fields ("101002:3,...")
            int coins = 12345, diamonds = 678, keys = 15, vip = 0;
            var codes = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--http": httpPort = int.Parse(v); break;
                    case "--tcp": tcpPort = int.Parse(v); break;
                    case "--proxy": proxyPort = int.Parse(v); break;
                    case "--tables": tables.Add(Path.GetFullPath(v)); break;
                    case "--damage": damaged.Add(v); break;
                    case "--down": down.Add(v); break;
                    case "--version": version = v; break;
                    case "--returning": returning = v; break;
                    case "--taken": taken = v; break;
                    case "--coins": coins = int.Parse(v); break;
                    case "--diamonds": diamonds = int.Parse(v); break;
                    case "--keys": keys = int.Parse(v); break;
                    case "--props": props = v; break;
                    case "--stars": stars = v; break;
                    case "--equips": equips = v; break; // equipment model ids, one piece each
                    case "--vip": vip = int.Parse(v); break;
                    case "--flags": flags = v; break;
                    case "--code": codes.Add(v); break;
                    case "--key-interval": Game.KeyInterval = int.Parse(v); break;
                    case "--ranked": ranked = v; break; // players with an endless best: "NAME:SCORE,..."
                    case "--clock": Game.ClockOffset = (int)(TimeSpan.Parse(v) - DateTime.UtcNow.TimeOfDay).TotalSeconds; break; // the server's time of day (UTC), "HH:MM"
                    case "--split-bundle": SplitBundle.Served = v == "on"; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            using (Server server = Start(httpPort, tcpPort, version, proxyPort))
            {
                if (tables.Count > 0) server.ServeTables(tables);
                server.Damaged.UnionWith(damaged);
                server.Down.UnionWith(down);
                server.Game.AddTaken(taken);
                server.Flags = flags;
                foreach (string[] kv in Pairs(ranked)) server.Game.AddRanked(kv[0], int.Parse(kv[1]));
                foreach (string c in codes) server.Game.Codes[c.Split('=')[0]] = c.Substring(c.IndexOf('=') + 1);
                if (returning != null)
                {
                    PlayerState p = server.Game.AddReturning(returning, coins, diamonds, keys);
                    p.SetVip(vip);
                    p.Mails.AddRange(Events.FirstMails());
                    foreach (string[] kv in Pairs(stars)) p.FieldStars[int.Parse(kv[0])] = byte.Parse(kv[1]);
                    foreach (string[] kv in Pairs(props)) p.Props[int.Parse(kv[0])] = int.Parse(kv[1]);
                    foreach (string id in equips.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) p.AddEquip(int.Parse(id));
                }
                Console.WriteLine("Stand-in server listening: http://127.0.0.1:" + httpPort + " tcp 127.0.0.1:" + tcpPort + " proxy 127.0.0.1:" + proxyPort + " version " + version + ", name held: " + taken
                    + (returning != null ? ", returning player " + returning : ""));
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
