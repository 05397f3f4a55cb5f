/// <summary>
/// 请求-战斗部分 
/// </summary>
public class ReqBattlePack
{
    /// <summary>
    /// 拉取战斗数据
    /// </summary>
	public class ReqBattleSyncData : ReqPack
	{
		/// <summary>
		/// Carries no fields beyond the base packet; only the module and ID identify it.
		/// </summary>
		public ReqBattleSyncData() 
		{   
			SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_SYNCDATA);
		}
    }

    /// <summary>
    /// 进入副本
    /// </summary>
	public class ReqEnterBattle : ReqPack
    {
        /// <summary>
        /// The scene to enter. Ability is sent alongside it, as it is with the wipe-out request.
        /// </summary>
        public int sceneID;
        public int Ability;

		/// <summary>
        /// 进入副本
		/// </summary>
		public ReqEnterBattle() 
		{   
			SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_ENTER_BATTLE);
		}
    }

    /// <summary>
    /// 复活
    /// </summary>
	public class ReqBattleResurrect : ReqPack
    {
        public int sceneID;

        /// <summary>
        /// 复活
        /// </summary>
        public ReqBattleResurrect()
        {
            SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_RESURRECT);
        }
    }

	/// <summary>
	/// 玩家表现相关数据
	/// </summary>
	public class PerformanceStatInfo
	{
		/// <summary>
		/// 屏幕宽度
		/// </summary>
		public int ScreenWidth;
		/// <summary>
		/// 屏幕高度
		/// </summary>
		public int ScreenHeight;
		/// <summary>
		/// 最小帧数
		/// </summary>
		public int MinFPS; 
		/// <summary>
		/// 最大帧数
		/// </summary>
		public int MaxFPS;
		/// <summary>
		/// 平均帧数
		/// </summary>
		public int AvgFPS;
		/// <summary>
		/// 最小帧数下玩家的位置
		/// </summary>
		public float MinFpsKm;
		/// <summary>
		/// 最小帧数下的场景
		/// </summary>
		public string MinFPScene = string.Empty;

		/// <summary>
		/// 画质等级
		/// </summary>
		public int QualityLevel;
		/// <summary>
		/// 被破相数
		/// </summary>
		public int BreakCount;
	}

    /// <summary>
    /// 提交关卡表现数据
    /// </summary>
    public class ReqUploadGameData : ReqPack
    {
        /// <summary>
        /// 场景ID
        /// </summary>
        public int SceneID;

        /// <summary>
        /// 获得的星数
        /// </summary>
        public int Stars;

        /// <summary>
        /// 行走距离
        /// </summary>
        public int Distance;

        /// <summary>
        /// 获得的分数
        /// </summary>
        public int Score;

        /// <summary>
        /// 获得的金币
        /// </summary>
        public int Coin;

        /// <summary>
        /// 获得的钻石
        /// </summary>
        public int DiamondPicked;

        /// <summary>
        /// 获得的装备
        /// </summary>
        public int[] ChestsPicked = new int[0];

        /// <summary>
        /// 破相数
        /// </summary>
        public int BreakCount;

        /// <summary>
        /// 遇到boss的次数
        /// </summary>
        public int BossMeetCount;
	
        /// <summary>
        /// 杀死boss次数
        /// </summary>
        public int BossKillCount;

        /// <summary>
        /// 战斗力
        /// </summary>
        public int Ability;

		/// <summary>
		/// 玩家表现相关数据
		/// </summary>
		public PerformanceStatInfo StatInfo = new PerformanceStatInfo();

        /// <summary>
        /// StatInfo and ChestsPicked start non-null, so an unfilled upload still carries an empty
        /// array and a zeroed stats object.
        /// </summary>
        public ReqUploadGameData()
        {
            SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_UPLOAD_GAMEDATA);
        }
    }

    /// <summary>
    /// 扫荡
    /// </summary>
    public class ReqWipeOut : ReqPack
    {
        /// <summary>
        /// 要扫荡的关卡ID
        /// </summary>
        public int SceneID;

        /// <summary>
        /// 扫荡几次
        /// </summary>
        public int SwipTimes;

        /// <summary>
        /// Sent with every wipe-out, the same as when entering a battle.
        /// </summary>
        public int Ability;

        public ReqWipeOut()
        {
            SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_WIPEOUT);
        }
    }

	/// <summary>
	/// 领取章节宝箱
	/// </summary>
	public class ReqChapterBox : ReqPack
    {
		public int ChapterID;
		/// <summary>
		/// A byte holds only 0 to 255, so a value stored here can never be negative.
		/// </summary>
		public byte boxLv;//-1 领取首通 ，0-2  星星奖励

		public ReqChapterBox()
		{
            SetPacketID((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_CHAPTER_BOX);
		}
    }
}
