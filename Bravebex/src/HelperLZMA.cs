using System;
using System.IO;

public static partial class Helper
{
    /// <summary>
    /// 解压 LZMA 文件流：5 字节属性、8 字节解压后长度（小端），其后为数据
    /// </summary>
    public static void DecompressFileLZMA(Stream inStream, Stream outStream)
    {
        byte[] properties = new byte[5];
        if (inStream.Read(properties, 0, 5) != 5)
            throw new Exception("input .lzma is too short");
        long outSize = 0;
        // The eight length bytes are little-endian, so byte i is shifted by 8*i. For example, 00
        // 02 00 00 00 00 00 00 gives 512.
        for (int i = 0; i < 8; i++)
        {
            int b = inStream.ReadByte();
            if (b < 0)
                throw new Exception("Can't Read 1");
            outSize |= ((long)(byte)b) << (8 * i);
        }
        SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
        decoder.SetDecoderProperties(properties);
        // The compressed size is whatever follows the 13-byte header, so inStream must support
        // Length and Position.
        decoder.Code(inStream, outStream, inStream.Length - inStream.Position, outSize, null);
        outStream.Flush();
    }
}
