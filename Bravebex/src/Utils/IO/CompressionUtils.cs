/*
 * Unpacks the first entry of an in-memory ZIP archive and returns its contents as UTF-8 text. The
 * buffer is sized from the entry's recorded size and filled by one Read call before both streams
 * are closed and disposed.
 */
using System;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Utils.IO
{
    public static class CompressionUtils
    {
        public static string GetDecompressedString(byte[] compressedData)
        {
            Stream stream = new  MemoryStream(compressedData);
            
            var infStream = new ZipInputStream(stream);
            var entry = infStream.GetNextEntry();
            //字节
            Byte[] data = new Byte[entry.Size];
            //读取个数
            var size = infStream.Read(data, 0, data.Length);
            infStream.Close();
            stream.Close();
            infStream.Dispose();
            stream.Dispose();

            return Encoding.UTF8.GetString(data);
        }
    }
}
