/// <summary>
/// 广播消息
/// </summary>
public class PushMsgPack
{
    /// <summary>
    /// 强制登录
    /// </summary>
    public enum ForceReLoginType
    { 
        BanAccount = 0, //账号被封
        ForceDisconnect = 1,
        MultiLogin = 2, // 异地登录
        SNError = 3, //sn验证错误 
    }

	/// <summary>
	/// type is a plain int that the receiver reads as ForceReLoginType. A value outside 0 to 3
	/// matches no named member.
	/// </summary>
	public class ForceReLogin : RspPack
	{
		public int type;
	}

}
