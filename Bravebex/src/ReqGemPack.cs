/// <summary>
/// 请求-宝石部分 
/// </summary>
public class ReqGemPack
{
	public class ReqGemUpgrade : ReqPack
	{
        public int gemID;

		public ReqGemUpgrade() 
		{   
			// The module/message pair must match PackObjectMap's registration for ReqGemUpgrade.
			SetPacketID((int)PackDefine.GEM_MODULE, (int)PackDefine.REQ_GEM_UPGRADE);
		}
    }
}
