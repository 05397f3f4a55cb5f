// Stand-in of the Unity engine (UnityEngine.dll): WWW over http(s):// (HttpClient, which takes the
// HTTP proxy from the environment) and file://, its bundle cache, and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly string m_Url;
        readonly Task m_Task;
        byte[] m_Bytes;
        string m_Error;
        volatile bool m_Done;

        public WWW(string url) : this(url, (HttpContent)null) { }

        public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.m_Fields)) { }

        public WWW(string url, byte[] postData) : this(url, new ByteArrayContent(postData ?? new byte[0])) { }

        WWW(string url, HttpContent post)
        {
            m_Url = url;
            m_Task = Task.Run(async () => { await Fetch(post); m_Done = true; });
        }

        // Unity's cache: a bundle kept for this URL and version is read from the disk, not downloaded,
        // while its CRC is the one asked for (0: any); a download whose CRC is another is refused.
        WWW(string url, int version, uint crc)
        {
            m_Url = url;
            string file = Path.Combine(EngineHost.TemporaryCachePath, "AssetBundles", Crc32(Encoding.UTF8.GetBytes(url)).ToString("x8") + "_" + version);
            m_Task = Task.Run(async () =>
            {
                byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
                if (kept != null && (crc == 0 || Crc32(kept) == crc)) m_Bytes = kept;
                else
                {
                    await Fetch(null);
                    if (m_Error == null && crc != 0 && Crc32(m_Bytes) != crc)
                        m_Error = "CRC Mismatch. Provided " + crc + ", calculated " + Crc32(m_Bytes) + " from data. Will not load AssetBundle '" + url + "'";
                    if (m_Error == null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllBytes(file, m_Bytes);
                    }
                }
                m_Done = true;
            });
        }

        static uint Crc32(byte[] b) { return ~Texture2D.Crc(0xFFFFFFFFu, b, 0, b.Length); }

        async Task Fetch(HttpContent post)
        {
            try
            {
                string file = LocalFile(m_Url);
                if (file != null)
                {
                    if (File.Exists(file)) m_Bytes = File.ReadAllBytes(file);
                    else m_Error = "Couldn't open file " + file;
                }
                else
                {
                    using (var reply = post == null ? await s_Http.GetAsync(m_Url) : await s_Http.PostAsync(m_Url, post))
                    {
                        m_Bytes = await reply.Content.ReadAsByteArrayAsync();
                        if (!reply.IsSuccessStatusCode) m_Error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            if (m_Bytes == null) m_Bytes = new byte[0];
        }

        // "file:///abs/path" or "file://C:/..." (and a plain rooted path); null for other schemes.
        static string LocalFile(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                if (p.Length > 2 && p.TrimStart('/').Length > 1 && p.TrimStart('/')[1] == ':') return p.TrimStart('/');
                return "/" + p.TrimStart('/');
            }
            if (url.Contains("://")) return null;
            return Path.IsPathRooted(url) ? url : null;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, version, crc); }

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 while the request runs and 1 once it ends, unlike Unity, whose progress gives the
        /// fraction downloaded so far.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { Wait(); return m_Error; } }
        public byte[] bytes { get { Wait(); return m_Bytes; } }

        public string text
        {
            get
            {
                Wait();
                using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd();
            }
        }

        public AssetBundle assetBundle { get { return error == null ? AssetBundle.FromBytes(bytes) : null; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        void Wait() { if (!m_Done) m_Task.Wait(); }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, whose Dispose aborts a download still in
        /// progress and frees the object's data.
        /// </summary>
        public void Dispose() { }
    }
}
