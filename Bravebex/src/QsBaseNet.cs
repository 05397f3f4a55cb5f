/*
 * Abstract base for a network connection that owns the receive and send buffers and the JSON
 * encoder and decoder pair. The constructor sizes both buffers, and Init then stores the network
 * operator and heartbeat interval before choosing the coders. The operator must be stored first,
 * because each decoder is built with it. Subclasses supply connecting, sending, closing,
 * reconnecting and state reporting.
 */
using System.Net.Sockets;

public abstract class QsBaseNet
{
    /// <summary>
    /// This is a mutable static that is read only in the constructor, so changing it affects
    /// buffers of instances created afterwards, not existing ones.
    /// </summary>
    static public int MAX_PACK_LEN = 40960;

    protected INetOperator netOerator = null;//操作网络包的对象

    protected QsCycleBuffer readBuffer = null;//接收缓冲区
    protected QsWriteBuffer writeBuffer = null;//发送缓冲区

    protected INetDecoder jsonDecoder = null;//json解码器
    protected INetEncoder jsonEncoder = null;//json编码器

    protected int  lastPort = 0;//上次连接的端口号
    protected string lastIP = string.Empty;//上次连接的IP地址
    protected int keepAliveTime = 0;//心跳间隔时间

    public QsBaseNet()
    {
        // Each buffer holds two maximum-size packets, 40960 * 2 = 81920 bytes.
        readBuffer = QsCycleBuffer.Allocate(MAX_PACK_LEN * 2);
        writeBuffer = new QsWriteBuffer(MAX_PACK_LEN * 2);
    }

    /// <summary>
    /// 初始化网络包类
    /// </summary>
    public virtual void Init(INetOperator netOp, QsNetConfig config)
    {
        // This must be assigned before InitNetCoder runs, since the decoders are constructed with
        // this.netOerator.
        netOerator = netOp;
        keepAliveTime = config.AliveTime;
        this.InitNetCoder(config);
    }

    public abstract bool BindExtraData(object[] extras);
    public abstract void Connect(string host, int port);
    public abstract void SendPack(QsEvent pack);

    public abstract bool IsConnected();
    public abstract void CloseNet();

    public abstract void AutoReconnect();

    public abstract string GetDetailState();

    #region 私有函数
    /// <summary>
    /// 初始化编解码对象
    /// </summary>
    private void InitNetCoder(QsNetConfig config)
    {
        // The server type picks the coder family and isCompress picks plain or compressing, giving
        // four combinations. Any other server type leaves both coders null.
        switch (config.serverType)
        {
            case EnmServerType.ST_CServer:
                if (!config.isCompress)
                {
                    jsonEncoder = new QsJsonNewEncoder();
                    jsonDecoder = new QsJsonNewDecoder(this.netOerator);
                }
                else
                {
                    jsonEncoder = new QsNewCompress(config.limitSize);
                    jsonDecoder = new QsNewDecompress(this.netOerator);
                }
                break;
            case EnmServerType.ST_JavaServer:
                if (!config.isCompress)
                {
                    jsonEncoder = new QsJsonEncoder();
                    jsonDecoder = new QsJsonDecoder(this.netOerator);
                }
                else
                {
                    jsonEncoder = new QsCompress(config.limitSize);
                    jsonDecoder = new QsDecompress(this.netOerator);
                }
                break;
            default:
                break;
        }
    }
    #endregion
}
