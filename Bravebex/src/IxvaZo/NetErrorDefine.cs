namespace IxvaZo
{
    /// <summary>
    /// 网络错误码: the names QsNetOperation uses.
    /// The first group is the server's reply state (RspPack.state); the second is the client's
    /// eCode, each pointed at the ECode of the same meaning.
    /// </summary>
    public partial class QsError
    {
        // 服务器返回的状态 (RspPack.state); 0 is never a success, so a reply without a state fails.
        public const byte Success          = 1;
        public const byte DataConflict     = 2;
        public const byte ReplayedAction   = 3;
        public const byte AlreadyExist     = 4;
        public const byte NotEnoughMoney   = 5;
        public const byte InvalidVersion   = 6;
        public const byte KickOut          = 7;
        public const byte HasCheated       = 8;

        // 客户端错误码 (eCode)
        public const int NoError                  = ECode.NOERROR;
        public const int NoEnough                 = ECode.NOT_ENOUGH;
        public const int Busy                     = ECode.CLIENT_UNKNOWN;
        public const int Unknown                  = ECode.NETWORK_UNKNOWN;
        public const int ServiceBusy              = ECode.NETWORK_UNKNOWN;
        public const int ConnTimeOut              = ECode.NETWORK_TIMEOUT;
        public const int LocalRemoteInconsistency = ECode.DATA_INCONSISTENCY;
        public const int NotLoggedIn              = ECode.NOT_LOGGEDIN;
        public const int VersionMismatch          = ECode.VERSION_MISMATCH;
        public const int KickOutByServer          = ECode.PLAYER_KICKED_OUT;
    }
}

namespace Qs
{
    /// <summary>
    /// 支付错误码 (StorePage): a receipt the server has already charged.
    /// </summary>
    public static class ECode
    {
        public const int RepeatedCharge = 24;
    }
}

/// <summary>
/// 操作已在进行中 (Player's login operations).
/// </summary>
public static class QsNetError
{
    public const int EOperationInProcess = IxvaZo.QsError.Busy;
}

/// <summary>
/// 网络操作状态 (ErrorUI): the eCode of a timed-out operation.
/// </summary>
public static class QsOperationStatusCode
{
    public const int QNET_TIME_OUT = IxvaZo.ECode.NETWORK_TIMEOUT;
}

/// <summary>
/// 请求数据不合法 (Statistics.CompleteGuide).
/// </summary>
public static class ETARGET_ERR
{
    public const int ERR_INVALID_DATA = IxvaZo.ECode.DATA_INCONSISTENCY;
}

/// <summary>
/// 错误来源 (pCode): found by the client before any request was sent.
/// </summary>
public static class E_ERR_ClientStatus_T
{
    public const int CS_FromClient = 1;
}
