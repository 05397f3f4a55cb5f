// Stand-in for the CRC32 library (CRC32.Crc32.GetFileCRC32), written from the game's call:
// the standard CRC-32 (polynomial 0xEDB88320, as zip uses) of a file's bytes.
using System.IO;

namespace CRC32
{
    public static class Crc32
    {
        static readonly uint[] table = MakeTable();

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        /// <summary>CRC-32 of the whole file at the path; a missing file throws.</summary>
        public static uint GetFileCRC32(string path)
        {
            uint crc = 0xFFFFFFFFu;
            byte[] buffer = new byte[8192];
            using (FileStream fs = File.OpenRead(path))
            {
                int n;
                while ((n = fs.Read(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < n; i++)
                        crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
