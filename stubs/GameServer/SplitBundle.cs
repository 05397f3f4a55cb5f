// Stands in for the game's split-bundle server: a placeholder split bundle (an empty file, which the
// engine stand-in opens as a bundle holding no asset; the levels still come from the host's
// resources), LZMA-compressed as the client unpacks it (5 property bytes, the size in 8 bytes, the
// stream: Helper.DecompressFileLZMA), and SplitBundles.txt with its MD5 and the download's size.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SharpCompress.Compressors.LZMA;

namespace GameServer
{
    public static class SplitBundle
    {
        public static bool Served; // the --split-bundle option
        static readonly byte[] Bundle = new byte[0];
        static readonly byte[] Data = Compress(Bundle);
        static readonly string Info = BitConverter.ToString(MD5.HashData(Bundle)).Replace("-", "").ToLowerInvariant() + "\t" + Data.Length;

        static byte[] Compress(byte[] bytes)
        {
            var packed = new MemoryStream();
            byte[] properties;
            using (var lzma = new LzmaStream(new LzmaEncoderProperties(), false, packed))
            {
                lzma.Write(bytes, 0, bytes.Length);
                properties = lzma.Properties;
            }
            return properties.Concat(BitConverter.GetBytes((long)bytes.Length)).Concat(packed.ToArray()).ToArray();
        }

        // The file at ".../SplitBundles/<md5>/SplitBundles.txt" or ".../SplitBundles.data", or null (or when not served).
        public static byte[] File(string path)
        {
            if (!Served || !path.Contains("/SplitBundles/")) return null;
            if (path.EndsWith("/SplitBundles.txt")) return Encoding.UTF8.GetBytes(Info);
            return path.EndsWith("/SplitBundles.data") ? Data : null;
        }
    }
}
