// Stand-in for the CRC32 library (CRC32.Crc32.GetFileCRC32), written from the game's call:
// the standard CRC-32 (polynomial 0xEDB88320, as zip uses) of a file's bytes, by SharpZipLib's Crc32.
using System;
using System.IO;

namespace CRC32
{
    public static class Crc32
    {
        /// <summary>CRC-32 of the whole file at the path; a missing file throws.</summary>
        public static uint GetFileCRC32(string path)
        {
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            byte[] buffer = new byte[8192];
            using (FileStream fs = File.OpenRead(path))
            {
                int n;
                while ((n = fs.Read(buffer, 0, buffer.Length)) > 0)
                    crc.Update(new ArraySegment<byte>(buffer, 0, n));
            }
            return (uint)crc.Value;
        }
    }
}
