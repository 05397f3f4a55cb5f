/// <summary>
/// 请求-骑士部分 
/// </summary>
public class ReqKnightPack
{
	/// <summary>
	/// 拉取骑士数据
	/// </summary>
	public class ReqKnightSyncData : ReqPack
	{
		public ReqKnightSyncData() 
		{   
			SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNCDATA);
		}
    }

    /// <summary>
    /// 提升骑士之剑等级 
    /// </summary>
	public class ReqKnightUpgrade : ReqPack
    {
        /// <summary>
        /// Both fields start at 0, so an unfilled upgrade request targets knight 0 with the first
        /// option of way.
        /// </summary>
        public int knightID = 0;
        public byte way = 0; // 0 攻击 1 防御

		/// <summary>
		/// 提升骑士等级
		/// </summary>
		public ReqKnightUpgrade() 
		{   
			// PackObjectMap registers this type under KNIGHT_MODULE and REQ_KNIGHT_UPGRADE, so the
			// pair passed here must stay in step with that mapping.
			SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_UPGRADE);
		}
    }

    /// <summary>
    /// 请求新增骑士
    /// </summary>
    public class ReqKnightBuy : ReqPack
    {
        public int knightID;

        public ReqKnightBuy()
        {
            SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_BUY);
        }
    }

    /// <summary>
    /// 激活一个已有未激活的骑士
    /// </summary>
    public class ReqKnightActivate : ReqPack
    {
        public int knightID;
        
        public ReqKnightActivate()
        {
            SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_ACTIVATE);
        }
    }

    /// <summary>
    /// 骑士装备与卸下宝石
    /// </summary>
    public class ReqKnightSyncGems : ReqPack
    {
        public int knightID;
        /// <summary>
        /// Slots has no initializer and stays null until the caller assigns it, unlike the array
        /// fields in other requests that start as empty arrays.
        /// </summary>
        public int[] Slots;

        public ReqKnightSyncGems()
        {
            SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNC_GEMS);
        }
    }

    /// <summary>
    /// 切换骑士
    /// </summary>
    public class ReqKnightSelect : ReqPack
    {
        /// <summary>
        /// Buy, activate and select all carry the same single knightID; only the message ID set in
        /// each constructor tells them apart.
        /// </summary>
        public int knightID;

        public ReqKnightSelect()
        {
            SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SELECT);
        }
    }

    /// <summary>
    /// 骑士装备与卸下装备
    /// </summary>
    public class ReqKnightSyncEquips : ReqPack
    {
        public int knightID;
        /// <summary>
        /// SlotModelIds and SlotInsIds are two separate arrays, both null until assigned.
        /// </summary>
        public int[] SlotModelIds;
        public int[] SlotInsIds;

        public ReqKnightSyncEquips()
        {
            SetPacketID((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNC_EQUIPS);
        }
    }
}
