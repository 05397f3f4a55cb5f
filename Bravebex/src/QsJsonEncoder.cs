using System.Text;
using Newtonsoft.Json;

/// <summary>
/// Json网络编码器 (Java服务器, 不压缩)
/// A packet is a 4-byte length (big-endian, the length of the JSON body) followed by the body:
/// the pack's public fields with eventID and packNo, as UTF-8 JSON.
/// </summary>
public class QsJsonEncoder : INetEncoder
{
    //数据包长度信息
    protected const int LENGTH_HEAD = 4;

    public virtual void Encoder(QsEvent pack, QsWriteBuffer buffer)
    {
        byte[] body = toJsonBytes(pack);
        buffer.WriteBytes(toLengthHead(body.Length), LENGTH_HEAD);
        buffer.WriteBytes(body, body.Length);
    }

    protected byte[] toJsonBytes(QsEvent pack)
    {
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pack));
    }

    protected static byte[] toLengthHead(int length)
    {
        return new byte[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length };
    }
}

/// <summary>
/// Json网络编码器 (C++服务器)
/// 新增:不压缩也要添加一个字节的标志位 — after the length comes a one-byte flag, 0 for plain JSON.
/// </summary>
public class QsJsonNewEncoder : QsJsonEncoder
{
    //压缩标志长度
    protected const int LENGTH_COMPRESS_TAG = 1;

    public override void Encoder(QsEvent pack, QsWriteBuffer buffer)
    {
        toPacket(buffer, 0, toJsonBytes(pack));
    }

    protected void toPacket(QsWriteBuffer buffer, byte compressFlag, byte[] body)
    {
        buffer.WriteBytes(toLengthHead(body.Length), LENGTH_HEAD);
        buffer.WriteBytes(new byte[] { compressFlag }, LENGTH_COMPRESS_TAG);
        buffer.WriteBytes(body, body.Length);
    }
}

/// <summary>
/// Json压缩编码器 (C++服务器)
/// A body longer than compressPackSize bytes goes through QuickLZ and gets the flag 1.
/// </summary>
public class QsNewCompress : QsJsonNewEncoder
{
    protected int compressPackSize;

    public QsNewCompress(int limitSize)
    {
        compressPackSize = limitSize;
    }

    public override void Encoder(QsEvent pack, QsWriteBuffer buffer)
    {
        byte[] body = toJsonBytes(pack);
        if (body.Length > compressPackSize)
        {
            toPacket(buffer, 1, QuickLZ.compress(body));
        }
        else
        {
            toPacket(buffer, 0, body);
        }
    }
}

/// <summary>
/// Json压缩编码器 (Java服务器): the compressed format always carries the flag byte, as the C++ one.
/// </summary>
public class QsCompress : QsNewCompress
{
    public QsCompress(int limitSize) : base(limitSize) { }
}
