// Stand-in of the Unity engine: textures. A Texture2D keeps its pixels in memory (RGBA, 8 bits each) and reads and writes PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] m_Pixels;
        private byte[] m_Png;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored. Unity sizes the pixel data by the format,
        /// but here every pixel is four bytes.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new byte[Math.Max(w, 0) * Math.Max(h, 0) * 4];
        }

        // Nothing draws, so the screen read back is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            m_Png = null;
            int w = width, h = height;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px < 0 || py < 0 || px >= w || py >= h) continue;
                    int i = (py * w + px) * 4;
                    m_Pixels[i] = m_Pixels[i + 1] = m_Pixels[i + 2] = 0;
                    m_Pixels[i + 3] = 255;
                }
        }

        /// <summary>
        /// Empty here, since there is no GPU copy to upload to as in Unity.
        /// </summary>
        public void Apply() { }

        // A PNG file: the texture takes its size and keeps the file as it was given.
        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature is checked and the size read from the header, and pixels are
            // never decoded. A JPEG, which Unity also loads, gives false.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
                return false;
            Resize(ReadBE(data, 16), ReadBE(data, 20));
            m_Png = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            if (m_Png != null) return (byte[])m_Png.Clone();
            int w = width, h = height;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(m_Pixels, y * w * 4, w * 4);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, w); WriteBE(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int ReadBE(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }
        private static void WriteBE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            var tail = new byte[4];
            WriteBE(tail, 0, (int)~Crc(Crc(0xFFFFFFFFu, head, 4, 8), data, 0, data.Length));
            s.Write(tail, 0, 4);
        }

        // The CRC-32 register (zlib's polynomial) carried over bytes [start, end); the caller starts
        // it at 0xFFFFFFFF and inverts the result.
        internal static uint Crc(uint crc, byte[] b, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are ignored in this stub.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public void DiscardContents() { }
    }
}
