// Stand-in for the QuickLZ compression library (QuickLZ.compress/decompress), written from the game's
// calls. Lossless, in a format of its own (raw Deflate through System.IO.Compression): only this
// stand-in and the stand-in server read and write it. There is no header.
using System.IO;
using System.IO.Compression;

public static class QuickLZ
{
    public static byte[] compress(byte[] source)
    {
        MemoryStream output = new MemoryStream();
        using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Fastest, true))
        {
            deflate.Write(source, 0, source.Length);
        }
        return output.ToArray();
    }

    public static byte[] decompress(byte[] source)
    {
        MemoryStream output = new MemoryStream();
        using (DeflateStream inflate = new DeflateStream(new MemoryStream(source), CompressionMode.Decompress))
        {
            inflate.CopyTo(output);
        }
        return output.ToArray();
    }
}
