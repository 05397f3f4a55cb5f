// Stand-in for the parts of the LZMA SDK (namespace SevenZip) that the tree's partial SevenZip folder
// lacks: the CoderPropID enum that ICoder.2.cs names, and the LZMA decoder behind the game's
// Helper.DecompressFileLZMA. The decoding is handed on to SharpCompress's LZMA stream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    /// <summary>Ids of coder properties (only named as a parameter type by the game).</summary>
    public enum CoderPropID
    {
    }
}

namespace SevenZip.Compression.LZMA
{
    /// <summary>LZMA decoder: give it the 5 property bytes, then decode a stream of outSize bytes (-1: to its end).</summary>
    public class Decoder : ISetDecoderProperties
    {
        byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long inStart = inStream.Position;
            LzmaStream lzma = new LzmaStream(properties, inStream, inSize, outSize);
            byte[] buffer = new byte[1 << 16];
            long total = 0;
            int n;
            while ((outSize < 0 || total < outSize)
                && (n = lzma.Read(buffer, 0, outSize < 0 ? buffer.Length : (int)System.Math.Min(buffer.Length, outSize - total))) > 0)
            {
                outStream.Write(buffer, 0, n);
                total += n;
                if (progress != null) progress.SetProgress(inStream.Position - inStart, total);
            }
        }
    }
}
