/// <summary>
/// 发送缓冲区
/// Encoders append whole packets; the transport takes everything queued so far with AccessBytes,
/// so a packet is sent once. The bytes are kept in a QsCycleBuffer, which grows as needed.
/// </summary>
public class QsWriteBuffer
{
    readonly QsCycleBuffer buf;

    public QsWriteBuffer(int capacity)
    {
        buf = QsCycleBuffer.Allocate(capacity);
    }

    // 获取待发送长度
    public int GetBufferLength()
    {
        return buf.GetBufferLength();
    }

    public void ResetBuffer()
    {
        buf.ResetBuffer();
    }

    // 写入指定长度的字节
    public void WriteBytes(byte[] bytes, int length)
    {
        buf.WriteBytes(bytes, length);
    }

    // 取出全部待发送数据 (a new array of exactly the queued bytes)
    public bool AccessBytes(out byte[] bytes)
    {
        bytes = new byte[buf.GetBufferLength()];
        buf.ReadBytes(bytes, bytes.Length);
        buf.CompactBuffer();
        return bytes.Length > 0;
    }
}
