// Stands in for the game's bundle server and the update launcher's servers: the files it makes.
// A bundle of tables (DynamicTextAsset.unity3d, listed in bundles.txt with its size, CRC and MD5)
// made from the files it is given; the launcher's version answer, version file and changed files,
// made with the game's own VersionBuilder and EncryptHelper. The launcher's fixed addresses reach
// them through the proxy: a request for another host is served from "/<host>/...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Checksum;
using Newtonsoft.Json;
using UnityEngine;

namespace GameServer
{
    public partial class Server
    {
        const string Bundles = "Android/1001/Bundles/";
        // The launcher's published content: a newer version of its texture package than the one it ships with.
        public const int LauncherVersion = 2;
        readonly Dictionary<string, byte[]> made = new Dictionary<string, byte[]>();
        public readonly HashSet<string> Down = new HashSet<string>();    // hosts the proxy finds stopped
        public readonly HashSet<string> Damaged = new HashSet<string>(); // files served with their last byte changed

        static string Key(string path) { return Regex.Replace(path, "/+", "/").Trim('/'); }

        // What was made for this path (the damaged ones changed), or null.
        byte[] Made(string path)
        {
            byte[] body;
            string key = Key(path);
            lock (made)
                if (!made.TryGetValue(key, out body)) return null;
            if (!Damaged.Contains(Path.GetFileName(key))) return body;
            body = (byte[])body.Clone();
            body[body.Length - 1] ^= 0xFF;
            return body;
        }

        static uint Crc(byte[] data)
        {
            var crc = new Crc32();
            crc.Update(data);
            return (uint)crc.Value;
        }

        // The bundle of tables: the files served (Tables.Serve), each asset named as its DynamicTextAsset is.
        public void ServeTables(IEnumerable<string> paths)
        {
            var assets = Tables.Serve(paths).ToDictionary(f => f.Key, f => File.ReadAllBytes(f.Value));
            byte[] bundle = EngineHost.PackAssetBundle(assets);
            string md5 = BitConverter.ToString(MD5.HashData(bundle)).Replace("-", "").ToLower();
            lock (made)
            {
                made[Bundles + "DynamicTextAsset.unity3d"] = bundle;
                made[Bundles + "bundles.txt"] = Encoding.UTF8.GetBytes("DynamicTextAsset.unity3d\t" + bundle.Length + "\t" + Crc(bundle) + "\t" + md5 + "\n");
            }
        }

        public void ServeNoTables()
        {
            Tables.Serve(new string[0]);
            lock (made)
                foreach (var k in new[] { "DynamicTextAsset.unity3d", "bundles.txt" }) made.Remove(Bundles + k);
        }

        // A version of a package of texture bundles ("Texture_<name>" holding the texture <name>), as
        // the launcher reads it, with the bundle files by name.
        public static VersionBuilder TexturePackage(int version, Dictionary<string, byte[]> pngs, Dictionary<string, byte[]> files)
        {
            var vb = JsonConvert.DeserializeObject<VersionBuilder>("{\"version\":" + version + ",\"packages\":[]}");
            var package = JsonConvert.DeserializeObject<VersionBuilder.Package>("{\"mType\":" + (int)AssetHelper.VersionType.texture
                + ",\"mIsWWW\":false,\"mPlatform\":\"" + AssetHelper.GetBuildTargetPathPrefix() + "\"}");
            foreach (var png in pngs)
            {
                string hash = AssetHelper.MD5Encrypt("Texture_" + png.Key);
                byte[] bundle = files[hash + ".assetbundle"] = EngineHost.PackAssetBundle(new Dictionary<string, byte[]> { { png.Key, png.Value } });
                vb.AddPackageFile(package, new VersionBuilder.FileVersion { oriFile = png.Key + ".png", hashFile = hash, crc = Crc(bundle).ToString(), size = bundle.Length.ToString() });
            }
            return vb;
        }

        // The version check answers the published version; the version server holds its encrypted
        // version file and the package's files. The logo is a blank placeholder, larger than the shipped one.
        void PublishLauncher()
        {
            var files = new Dictionary<string, byte[]>();
            var vb = TexturePackage(LauncherVersion, new Dictionary<string, byte[]> { { "logo", new Texture2D(4, 4).EncodeToPNG() } }, files);
            string folder = "updates.example/android/" + LauncherVersion + "/";
            string package = vb.allPackages[0].type + vb.allPackages[0].platform + "/";
            lock (made)
            {
                made["versioncheck.example/get_ver"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new ServerVersionResult { ret = 0, new_ver = LauncherVersion }));
                made[folder + "version" + AssetHelper.GetBuildTargetPathPrefix() + ".txt"] = Encoding.UTF8.GetBytes(EncryptHelper.EncryptRC2(JsonConvert.SerializeObject(vb)));
                foreach (var f in files) made[folder + package + f.Key] = f.Value;
            }
        }

        // One request through the proxy, as a hosts entry would send it here: its absolute address
        // becomes a path on the HTTP side ("/<host>/..." for a host other than this server), and the
        // answer goes back as it comes. A stopped host's connection is closed at once.
        void Forward(TcpClient client)
        {
            using (client)
            using (NetworkStream from = client.GetStream())
            {
                var head = new List<byte>();
                for (int b; head.Count < 4 || Encoding.ASCII.GetString(head.ToArray(), head.Count - 4, 4) != "\r\n\r\n"; head.Add((byte)b))
                    if ((b = from.ReadByte()) < 0) return;
                string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                string[] first = lines[0].Split(' ');
                var uri = new Uri(first[1]);
                if (Down.Contains(uri.Host)) return;
                string path = uri.Authority == "127.0.0.1:" + httpPort ? uri.PathAndQuery : "/" + uri.Host + uri.PathAndQuery;
                var sent = new StringBuilder(first[0] + " " + path + " " + first[2] + "\r\n");
                foreach (string l in lines.Skip(1).Where(l => l.Length > 0 && !Regex.IsMatch(l, "^(Host|Connection|Proxy-Connection):", RegexOptions.IgnoreCase)))
                    sent.Append(l + "\r\n");
                sent.Append("Host: 127.0.0.1:" + httpPort + "\r\nConnection: close\r\n\r\n");
                using (var server = new TcpClient("127.0.0.1", httpPort))
                using (NetworkStream to = server.GetStream())
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(sent.ToString());
                    to.Write(bytes, 0, bytes.Length);
                    Background(() => { try { from.CopyTo(to); } catch (Exception) { } }); // a posted body
                    to.CopyTo(from);
                }
            }
        }
    }
}
