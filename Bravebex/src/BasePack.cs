/// <summary>
/// 网络包基类
/// Base of every request and reply: a QsEvent (packet id and pack number) that also carries the
/// player it belongs to and, at login, the socket (channel) id.
/// </summary>
public class BasePack : QsEvent
{
    public int playerID;
    public int socketID;
}

/// <summary>
/// 系统消息
/// System packs that the network layer sends itself (module QsEventType.SYSTEM_EVENT).
/// </summary>
public class QsSystemEvent
{
    /// <summary>
    /// 心跳包: the same type goes out as REQ_HEART_BEAT and comes back as RSP_HEART_BEAT, the
    /// server echoing pingTime (ms, QsTimeUtil.UnixNowTime) so the round trip can be measured.
    /// </summary>
    public class HeartBeat : BasePack
    {
        public long pingTime;
    }
}
