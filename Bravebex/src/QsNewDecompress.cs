/// <summary>
/// Json网络解码器
/// 新增:不压缩也要添加一个字节的标志位
/// </summary>
public class QsNewDecompress : QsJsonNewDecoder
{
    //压缩数据包长度信息素对
    protected const int LENGTH_COMPRESS_TAG = 1;

    public QsNewDecompress(INetOperator netOp) : base(netOp) { }

    /// <summary>
    /// 解压Json数据包body部分数据
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="dataLen"></param>
    protected override string toDecompress(QsCycleBuffer buffer, int dataLen)
    {
        //取压缩标志,判断数据是否压缩过
        byte[] bCompressFlag = new byte[LENGTH_COMPRESS_TAG];
        // The flag byte is consumed on both paths, so the body read that follows starts after it.
        buffer.ReadBytes(bCompressFlag, LENGTH_COMPRESS_TAG);

        // A zero flag means an uncompressed body, which is decoded by the base method with the
        // same dataLen.
        if (bCompressFlag[0] == 0)
        {
            return toDecompressNoSkip(buffer, dataLen);
        }

        // The dataLen bytes of compressed body are expanded with QuickLZ and decoded as UTF-8.
        byte[] cache = new byte[dataLen];
        buffer.ReadBytes(cache, dataLen);

        byte[] compressData = QuickLZ.decompress(cache);
        string decompressStr = System.Text.Encoding.UTF8.GetString(compressData, 0, compressData.Length);
        return decompressStr;
    }
}
