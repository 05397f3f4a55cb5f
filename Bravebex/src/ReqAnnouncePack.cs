/// <summary>
/// 请求-公告部分 
/// </summary>
public class ReqAnnouncePack
{
	/// <summary>
	/// Request that pulls announcement data; it carries no fields beyond the packet ID.
	/// </summary>
	public class ReqAnnounceSyncData : ReqPack
	{
		public ReqAnnounceSyncData()
		{
			SetPacketID((int)PackDefine.ANNOUNCE_MODULE, (int)PackDefine.REQ_ANNOUNCE_SYNCDATA);
			
		}
	}
}
