using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// Json网络解码器 (Java服务器, 不压缩)
/// Reads the packets QsJsonEncoder writes: a 4-byte big-endian body length, then the UTF-8 JSON
/// body. The pack type comes from its eventID through the operator's pack map, and each whole
/// packet is handed to INetOperator.RecvPack; a partial one waits in the buffer for more bytes.
/// </summary>
public class QsJsonDecoder : INetDecoder
{
    //数据包长度信息
    protected const int LENGTH_HEAD = 4;

    protected INetOperator netOperator = null;

    public QsJsonDecoder(INetOperator netOp)
    {
        netOperator = netOp;
    }

    // 长度信息之后、数据之前的标志字节数
    protected virtual int TagLength
    {
        get { return 0; }
    }

    public void Decoder(QsCycleBuffer buffer)
    {
        byte[] head = new byte[LENGTH_HEAD];
        while (buffer.GetBufferLength() >= LENGTH_HEAD)
        {
            buffer.AccessBytes(head, LENGTH_HEAD);
            int dataLen = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            if (buffer.GetBufferLength() < LENGTH_HEAD + TagLength + dataLen)
            {
                break;
            }
            buffer.SkipBytes(LENGTH_HEAD);

            QsEvent pack = toPack(toDecompress(buffer, dataLen));
            if (pack != null)
            {
                netOperator.RecvPack(pack);
            }
        }
        buffer.CompactBuffer();
    }

    /// <summary>
    /// 解析Json数据包body部分数据
    /// </summary>
    protected virtual string toDecompress(QsCycleBuffer buffer, int dataLen)
    {
        return toDecompressNoSkip(buffer, dataLen);
    }

    // 读取dataLen字节的UTF-8数据
    protected string toDecompressNoSkip(QsCycleBuffer buffer, int dataLen)
    {
        byte[] data = new byte[dataLen];
        buffer.ReadBytes(data, dataLen);
        return Encoding.UTF8.GetString(data, 0, dataLen);
    }

    protected QsEvent toPack(string json)
    {
        JObject obj = JObject.Parse(json);
        System.Type type = netOperator.GetPackType((int)obj["eventID"]);
        // A packet id missing from the pack map is logged and dropped.
        if (type == null)
        {
            Debuger.LogWarning("Unknown pack: " + json);
            return null;
        }
        return (QsEvent)obj.ToObject(type);
    }
}

/// <summary>
/// Json网络解码器 (C++服务器)
/// 新增:不压缩也要添加一个字节的标志位 — the flag byte after the length is skipped here;
/// QsNewDecompress reads it to tell QuickLZ data from plain JSON.
/// </summary>
public class QsJsonNewDecoder : QsJsonDecoder
{
    public QsJsonNewDecoder(INetOperator netOp) : base(netOp) { }

    protected override int TagLength
    {
        get { return 1; }
    }

    protected override string toDecompress(QsCycleBuffer buffer, int dataLen)
    {
        buffer.SkipBytes(TagLength);
        return toDecompressNoSkip(buffer, dataLen);
    }
}

/// <summary>
/// Json压缩解码器 (Java服务器): the same format as QsNewDecompress.
/// </summary>
public class QsDecompress : QsNewDecompress
{
    public QsDecompress(INetOperator netOp) : base(netOp) { }
}
