/*
 * Defines the mail request packets, each of whose constructors tags it with MAIL_MODULE and its
 * own message ID. It also defines the reward structs that the FB notice request carries as an
 * array.
 */
using System;

/// <summary>
/// 请求-邮件部分 
/// </summary>
public class ReqMailPack
{
	public struct BaseItem 
	{
		public int itemID;
		public int  itemNum;
	}

	/// <summary>
	/// Each FBrewardItem nests a BaseItem array; rewardlist has no initializer, so it is null until
	/// filled.
	/// </summary>
	public struct FBrewardItem 
	{
		public string FBName;
		public string strtime ;
		public BaseItem[] rewardlist;
	}


    /// <summary>
    /// 拉取邮件数据 
    /// </summary>
	public class ReqMailSyncData : ReqPack
	{
		public ReqMailSyncData() 
		{   
			SetPacketID((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_SYNCDATA);
		}
    }
    
	/// <summary>
	/// 领取邮件 
	/// </summary>
	public class ReqMailReceive : ReqPack
	{
		public int Id;

		public ReqMailReceive() 
		{
			SetPacketID((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_RECEIVE);
		}
    }

	/// <summary>
	/// 一键领取邮件 
	/// </summary>
	public class ReqMailReceiveAll : ReqPack
	{
		public int Type;

		public ReqMailReceiveAll() 
		{
			SetPacketID((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_RECEIVEALL);
		}
	}

    /// <summary>
    /// 邮件fb通知邮件 
    /// </summary>
    public class ReqNoticeFBReward : ReqPack
    {
		/// <summary>
		/// Starts as an empty array rather than null, so an unfilled request holds zero items.
		/// </summary>
		public FBrewardItem[] item = new FBrewardItem[0];

        public ReqNoticeFBReward()
        {
            SetPacketID((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_FB_NOTICEREWARD);
        }
    }
}
