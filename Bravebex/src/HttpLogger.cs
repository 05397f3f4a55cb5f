/*
 * Log packets are built by the static factories, which stamp each one with the player ID, version,
 * channel and server time at creation, and the single Ins instance sends them. SendLog posts at
 * once after Initialized. Otherwise, like SendLogAsync, it queues to waitList, which Run drains on
 * each call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Http日志上报
/// Log packets (a code, a message and who sent it) are posted as JSON to GameMeta.HttpLogServer.
/// Packets wait until Initialized has been called, and packets from other threads (SendLogAsync)
/// until the next Run; with no log server set they are dropped.
/// </summary>
public class HttpLogger : Http.HttpStateCB
{
    // 已处理的错误(网络超时等)
    public const int ErrorHandled = 10005;

    public class LogPacket
    {
        public int logType;
        public string msg;
        public bool isError;
        public bool isManual;
        public int playerID;
        public string version;
        public int channelID;
        public int time;
        // 充值日志
        public int amount;
        public string productID;
    }

    static readonly HttpLogger m_Inst = new HttpLogger();

    public static HttpLogger Ins
    {
        get { return m_Inst; }
    }

    private readonly List<LogPacket> waitList = new List<LogPacket>();
    private bool initialized = false;

    public static LogPacket CreateLogPacket(int logType, string msg = "", bool isError = false, bool isManual = false)
    {
        LogPacket packet = new LogPacket();
        packet.logType = logType;
        packet.msg = msg;
        packet.isError = isError;
        packet.isManual = isManual;
        // These values are read when the packet is made, so a queued packet keeps the values of
        // its creation time, not of its sending.
        packet.playerID = IxvaZo.Player.Ins.PlayerID;
        packet.version = GameMeta.Version;
        packet.channelID = GameMeta.ChannelID;
        packet.time = QsTimeUtil.ServerTimeStamp;
        return packet;
    }

    public static LogPacket CreateRechargeLogPacket(int logType, string result, int amount, string productID)
    {
        // A recharge packet carries the result as its message with isError false; on other packets
        // amount stays 0 and productID null.
        LogPacket packet = CreateLogPacket(logType, result);
        packet.amount = amount;
        packet.productID = productID;
        return packet;
    }

    public void Initialized()
    {
        initialized = true;
    }

    public void SendLog(LogPacket packet)
    {
        // Before Initialized the packet waits in the list, and only a Run after Initialized posts
        // it.
        if (!initialized)
        {
            SendLogAsync(packet);
            return;
        }
        Post(packet);
    }

    // 其他线程调用: posted by the next Run
    public void SendLogAsync(LogPacket packet)
    {
        lock (waitList)
        {
            waitList.Add(packet);
        }
    }

    public void Run()
    {
        if (!initialized)
        {
            return;
        }
        LogPacket[] packets;
        lock (waitList)
        {
            // Copying and clearing under the lock lets Post run outside it; packets added while
            // posting wait for the next Run.
            packets = waitList.ToArray();
            waitList.Clear();
        }
        for (int i = 0; i < packets.Length; i++)
        {
            Post(packets[i]);
        }
    }

    private void Post(LogPacket packet)
    {
        // A packet dropped here is not queued again.
        if (string.IsNullOrEmpty(GameMeta.HttpLogServer))
        {
            return;
        }
        // Each packet gets its own request, and httpStateNotify ignores the outcome, so a failed
        // post is not retried.
        new Http().httpPostRequest(GameMeta.HttpLogServer, this, JsonConvert.SerializeObject(packet));
    }

    // 上报结果不需要处理
    public void httpStateNotify(Http.HttpState state)
    {
    }
}
