/// <summary>
/// 发送缓冲区
/// Encoders append whole packets; the transport takes everything queued so far with AccessBytes,
/// which empties the buffer, so a packet is sent once.
/// </summary>
public class QsWriteBuffer
{
    byte[] buf;
    int writeSize = 0;

    private readonly object lockObject = new object();

    public QsWriteBuffer(int capacity)
    {
        buf = new byte[capacity];
    }

    // 获取待发送长度
    public int GetBufferLength()
    {
        lock (lockObject)
        {
            return writeSize;
        }
    }

    public void ResetBuffer()
    {
        lock (lockObject)
        {
            writeSize = 0;
        }
    }

    // 写入指定长度的字节; the buffer grows when a packet does not fit.
    public void WriteBytes(byte[] bytes, int length)
    {
        lock (lockObject)
        {
            if (writeSize + length > buf.Length)
            {
                System.Array.Resize(ref buf, writeSize + length + buf.Length / 5);
            }
            System.Array.Copy(bytes, 0, buf, writeSize, length);
            writeSize += length;
        }
    }

    // 取出全部待发送数据 (a new array of exactly the queued bytes)
    public bool AccessBytes(out byte[] bytes)
    {
        lock (lockObject)
        {
            bytes = new byte[writeSize];
            System.Array.Copy(buf, 0, bytes, 0, writeSize);
            writeSize = 0;
            return bytes.Length > 0;
        }
    }
}
