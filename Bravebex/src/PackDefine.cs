// auto generate. do not edit.
// source file:Message.proto

public class PackDefine
{
    //---------发起方模块分配 Begin--------------------------------

    //逻辑世界模块段1 
    public const int WORLD_MODULE_MIN            = 100;  
    public const int TEST_MODULE                 = 101;
    public const int LOGIN_MODULE                = 102; //登录模块 
    public const int ROLE_MODULE                 = 103; //玩家模块 
    public const int KNIGHT_MODULE               = 104; //骑士模块 
    public const int PET_MODULE                  = 105; //宠物模块 
    public const int MAIL_MODULE                 = 106; //邮件模块 
    public const int BAG_MODULE                  = 107; //背包模块 
    public const int MALL_MODULE                 = 108; //商城模块 
    public const int GEM_MODULE                  = 109; //宝石模块 
    public const int TASK_MODULE                 = 110; //任务模块 
    public const int SIGNIN_MODULE               = 111; //签到模块 
    public const int BATTLE_MODULE               = 112; //战斗模块 
    public const int STATIS_MODULE               = 113; //统计模块 
    public const int RANK_MODULE                 = 114; //排行模块 
    public const int ANNOUNCE_MODULE             = 115; //公告模块 
    public const int MESSAGE_MODULE              = 116; //通用消息模块 
    public const int PVP_MODULE                  = 117; //竞技模块
    //逻辑世界模块段2  
    public const int PUSH_MSG_MODULE             = 119; //推送消息模块
    public const int WORLD_MODULE_MAX            = 200; 
    //---------发起方模块分配 End----------------------------------


    //---------请求消息定义 -----------------

    //登录模块消息 
    public const int REQ_LOGIN_BEGIN             = 10000;  //模块基础 
    public const int REQ_USER_LOGIN              = 10001; // 请求登录 
    public const int REQ_BIND_TOURIST            = 10002; // 绑定游客 
    public const int REQ_REFRESH_TOKEN           = 10003; // 请求刷新微信token 
    public const int REQ_REGISTER                = 10004; // 请求注册 
    //玩家模块消息 
    public const int REQ_ROLE_BEGIN              = 11000;  //模块基础 
    public const int REQ_ROLE_INFO               = 11001; // 请求玩家基础信息 
    public const int REQ_REFRESH_KEY             = 11002; // 请求刷新key(暂时已失效) 
    public const int REQ_USE_KEY                 = 11003; // 请求使用eky(暂时已失效) 
    public const int REQ_SET_ROLE_INFO           = 11004; // 玩家资料设置 
    public const int REQ_UPLOAD_ERROR_LOG        = 11005; // 客户端错误日志上报 
    public const int REQ_UPLOAD_CUSTOMEVENT      = 11006; // 客户端自定义事件上报 
    public const int REQ_ROLE_RENAME             = 11007; // 请求修改游戏名 
    public const int REQ_ROLE_REICON             = 11008; // 请求修改头像   
    public const int REQ_ROLE_GENNAME            = 11009; // 请求随机生成名字   
    public const int REQ_ROLE_InviteFriendCnt    = 11010; // 请求邀请好友数量   
    //骑士模块消息 
    public const int REQ_KNIGHT_BEGIN            = 12000;  //模块基础 
    public const int REQ_KNIGHT_SYNCDATA         = 12001; //拉取骑士数据 
    public const int REQ_KNIGHT_UPGRADE          = 12002; //升级骑士属性 
    public const int REQ_KNIGHT_BUY              = 12003; //招募一个骑士 
    public const int REQ_KNIGHT_ACTIVATE         = 12004; //激活骑士 
    public const int REQ_KNIGHT_SYNC_GEMS        = 12005; //骑士安装/卸载符文 
    public const int REQ_KNIGHT_SELECT           = 12006; //切换骑士 
    public const int REQ_KNIGHT_SYNC_EQUIPS       = 12007; //骑士安装/卸载装备 
    //宠物模块消息 
    public const int REQ_PET_BEGIN               = 13000;  //模块基础 
    public const int REQ_PET_SYNCDATA            = 13001; //拉取宠物数据 
    public const int REQ_PET_UPGRADE             = 13002; //升级宠物属性 
    public const int REQ_PET_BUY                 = 13003; //招募一个宠物 
    public const int REQ_PET_ACTIVATE            = 13004; //激活宠物 
    public const int REQ_PET_SELECT              = 13005; //选择宠物出战或休息 
    //邮件模块消息 
    public const int REQ_MAIL_BEGIN              = 14000;  //模块基础 
    public const int REQ_MAIL_SYNCDATA           = 14001; //拉取邮件数据 
    public const int REQ_MAIL_RECEIVE            = 14002; //领取邮件 
    public const int REQ_MAIL_RECEIVEALL         = 14003; //一键领取邮件 
    public const int REQ_FB_NOTICEREWARD         = 14005; //邮件fb通知邮件 
    //背包模块消息 
    public const int REQ_BAG_BEGIN               = 15000;  //模块基础 
    public const int REQ_PROP_SYNCDATA           = 15001; //拉取道具数据 
    public const int REQ_PROP_USE                = 15002; //道具使用 
    public const int REQ_EQUIP_SYNCDATA          = 15003; //拉取装备数据 
    public const int REQ_EQUIP_UPGRADE           = 15004; //装备升级 
    public const int REQ_PROP_SELL               = 15005; //出售道具 
    public const int REQ_EQUIPFRAG_COMB          = 15006; //装备碎片合成 
    // 商店模块
    public const int REQ_MALL_BEGIN              = 16000;            // 模块定义开始
    public const int REQ_BUY_ITEM                = 16001;            // 购买商品
    public const int REQ_LOTTERY_INFO            = 16002;            // 抽奖数量
    public const int REQ_LOTTERY_ITEM            = 16003;            // 抽奖
    public const int REQ_RANDOM_PROP             = 16004;            // 对战领取道具
    public const int REQ_STORE_SYNCDATA          = 16005;            // 商店列表
    public const int REQ_QUERY_DIAMOND           = 16006;            // 查询钻石
    public const int REQ_GET_RIRSTPAY            = 16007;            // 领取首充信息
    public const int REQ_APPSTORE_PAY            = 16008;            // 从苹果Appstore内购
    public const int REQ_EXCHANGE_CODE           = 16009;            // 礼品码领取
    public const int REQ_GET_VIPGIFT             = 16010;            // 领取Vip充值礼包
    public const int REQ_ACTIVITY_PROGRESS       = 16011;            // 领取活动进度请求
    public const int REQ_ACTIVITY_CLAIM          = 16012;            // 领取活动
    //宝石模块消息 
    public const int REQ_GEM_BEGIN               = 17000;  //模块基础 
    public const int REQ_GEM_UPGRADE             = 17001; //宝石升级 
    //任务模块消息 
    public const int REQ_TASK_BEGIN              = 18000;  //模块基础 
    public const int REQ_TASK_SYNCDATA           = 18001; //拉取任务数据 
    public const int REQ_TASK_REWARD             = 18002; //领取任务奖励 
    //签到模块消息 
    public const int REQ_SIGNIN_BEGIN            = 19000;  //模块基础 
    public const int REQ_SIGNIN_SYNCDATA         = 19001; //拉取签到数据 
    public const int REQ_SIGNIN_TAKEGIFT         = 19002; //每日签到领取奖励 
    public const int REQ_MAINLINE_TAKEGIFT       = 19003; //新手签到领取奖励 
    //战斗模块消息 
    public const int REQ_BATTLE_BEGIN            = 20000;  //模块基础 
    public const int REQ_BATTLE_SYNCDATA         = 20001; //拉取战斗数据 
    public const int REQ_ENTER_BATTLE            = 20002; //进入副本 
    public const int REQ_BATTLE_RESURRECT        = 20003; //副本复活 
    public const int REQ_UPLOAD_GAMEDATA         = 20004; //提交关卡表现数据 
    public const int REQ_BATTLE_WIPEOUT          = 20005; //扫荡副本 
    public const int REQ_CHAPTER_BOX             = 20006; //领取章节宝箱 
    //统计模块消息 
    public const int REQ_STATIS_BEGIN            = 21000;  //模块基础 
    public const int REQ_STATIS_SYNCDATA         = 21001; //拉取统计数据 
    public const int REQ_STATIS_GUIDE_DONE       = 21002; //引导做完 
    //排行模块消息 
    public const int REQ_RANK_BEGIN              = 22000;  //模块基础 
    public const int REQ_RANK_SYNCDATA           = 22001; //拉取排行数据 
    public const int REQ_FRIEND_SENDKEYGIFT      = 22002; //发送好友赠礼 
    public const int REQ_FRIEND_SYNCDATA         = 22003; //拉取好友数据 
    //公告模块消息 
    public const int REQ_ANNOUNCE_BEGIN          = 23000;  //模块基础 
    public const int REQ_ANNOUNCE_SYNCDATA       = 23001; //拉取公告数据 
    //通用消息模块消息
    public const int REQ_MESSAGE_BEGIN           = 24000;  //模块基础 
    // PVP竞技
    public const int REQ_PVP_BEGIN               = 25000;         // 模块开始
    public const int REQ_PVP_MATCH               = 25001;         // 匹配
    public const int REQ_PVP_MATCH_CANCEL        = 25002;         // 取消匹配
    public const int REQ_PVP_SYNCRECORD          = 25003;         // 同步信息
    public const int REQ_PVP_QUERYRESULT         = 25004;         // 查询结果      
    public const int REQ_PVP_RECEIVEAWARDS       = 25005;         // 领取奖励


    //---------回应消息定义 -----------------

    //登录模块消息 
    public const int RSP_LOGIN_BEGIN             = 40000;  //模块基础 
    public const int RSP_USER_LOGIN              = 40001; // 请求玩家登录 
    public const int RSP_BIND_TOURIST            = 40002; // 绑定游客 
    public const int RSP_REFRESH_TOKEN           = 40003; // 请求刷新微信token 
    public const int RSP_REGISTER                = 40004; // 请求注册 
    //玩家模块消息 
    public const int RSP_ROLE_BEGIN              = 41000;  //模块基础 
    public const int RSP_ROLE_INFO               = 41001; // 返回玩家基础信息 
    public const int RSP_REFRESH_KEY             = 41002; // 刷新eky 
    public const int RSP_USE_KEY                 = 41003; // 使用eky 
    public const int RSP_SET_ROLE_INFO           = 41004; // 玩家资料设置 
    public const int RSP_ROLE_RENAME             = 41007; // 返回修改游戏名 
    public const int RSP_ROLE_REICON             = 41008; // 返回修改头像   
    public const int RSP_ROLE_GENNAME            = 41009; // 返回随机生成名字   
    public const int RSP_ROLE_InviteFriendCnt    = 41010; // 返回邀请好友数量   
     //骑士模块消息 
    public const int RSP_KNIGHT_BEGIN            = 42000;  //模块基础 
    public const int RSP_KNIGHT_SYNCDATA         = 42001; //拉取骑士数据 
    public const int RSP_KNIGHT_UPGRADE          = 42002; //升级骑士属性 
    public const int RSP_KNIGHT_BUY              = 42003; //招募一个骑士 
    public const int RSP_KNIGHT_ACTIVATE         = 42004; //激活骑士 
    public const int RSP_KNIGHT_SYNC_GEMS        = 42005; //骑士安装/卸载符文 
    public const int RSP_KNIGHT_SELECT           = 42006; //切换骑士 
    public const int RSP_KNIGHT_SYNC_EQUIPS      = 42007; //骑士安装/卸载装备 
    //宠物模块消息 
    public const int RSP_PET_BEGIN               = 43000;  //模块基础 
    public const int RSP_PET_SYNCDATA            = 43001; //拉取宠物数据 
    public const int RSP_PET_UPGRADE             = 43002; //升级宠物属性 
    public const int RSP_PET_BUY                 = 43003; //招募一个宠物 
    public const int RSP_PET_ACTIVATE            = 43004; //激活宠物 
    public const int RSP_PET_SELECT              = 43005; //选择宠物出战或休息 
    //邮件模块消息 
    public const int RSP_MAIL_BEGIN              = 44000;  //模块基础 
    public const int RSP_MAIL_SYNCDATA           = 44001; //拉取邮件数据 
    public const int RSP_MAIL_RECEIVE            = 44002; //领取邮件 
    public const int RSP_MAIL_RECEIVEALL         = 44003; //一键领取邮件 
    public const int RSP_FB_NOTICEREWARD         = 44005; //邮件fb通知邮件 
    //背包模块消息 
    public const int RSP_BAG_BEGIN               = 45000;  //模块基础 
    public const int RSP_PROP_SYNCDATA           = 45001; //拉取道具数据 
    public const int RSP_PROP_USE                = 45002; //道具使用 
    public const int RSP_EQUIP_SYNCDATA          = 45003; //拉取装备数据 
    public const int RSP_EQUIP_UPGRADE           = 45004; //装备升级 
    public const int RSP_PROP_SELL               = 45005; //出售道具 
    public const int RSP_EQUIPFRAG_COMB          = 45006; //装备碎片合成 
    //商城模块消息 
    public const int RSP_MALL_BEGIN              = 46000;  //模块基础 
    public const int RSP_BUY_ITEM                = 46001; //购买商品 
    public const int RSP_LOTTERY_INFO            = 46002; //抽奖数量 
    public const int RSP_LOTTERY_ITEM            = 46003; //抽奖 
    public const int RSP_RANDOM_PROP             = 46004; //对战领取道具 
    public const int RSP_STORE_SYNCDATA          = 46005; //商店列表 
    public const int RSP_QUERY_DIAMOND           = 46006; // 查询钻石
    public const int RSP_GET_RIRSTPAY            = 46007; // 领取首充奖励数据
    public const int RSP_APPSTORE_PAY            = 46008; // appstore订单
    public const int RSP_EXCHANGE_CODE           = 46009; // 礼品码领取
    public const int RSP_GET_VIPGIFT             = 46010; // 领取Vip充值礼包
    public const int RSP_ACTIVITY_PROGRESS       = 46011; // 领取活动进度回复
    public const int RSP_ACTIVITY_CLAIM          = 46012; // 领取活动

    //宝石模块消息 
    public const int RSP_GEM_BEGIN               = 47000;  //模块基础 
    public const int RSP_GEM_UPGRADE             = 47001; //宝石升级 
    //任务模块消息 
    public const int RSP_TASK_BEGIN              = 48000;  //模块基础 
    public const int RSP_TASK_SYNCDATA           = 48001; //拉取任务数据 
    public const int RSP_TASK_REWARD             = 48002; //领取任务奖励 
    //签到模块消息 
    public const int RSP_SIGNIN_BEGIN            = 49000;  //模块基础 
    public const int RSP_SIGNIN_SYNCDATA         = 49001; //拉取签到数据 
    public const int RSP_SIGNIN_TAKEGIFT         = 49002; //每日签到领取奖励 
    public const int RSP_MAINLINE_TAKEGIFT       = 49003; //新手签到领取奖励 
    //战斗模块消息 
    public const int RSP_BATTLE_BEGIN            = 50000;  //模块基础 
    public const int RSP_BATTLE_SYNCDATA         = 50001; //拉取战斗数据 
    public const int RSP_ENTER_BATTLE            = 50002; //进入副本 
    public const int RSP_BATTLE_RESURRECT        = 50003; //副本复活 
    public const int RSP_UPLOAD_GAMEDATA         = 50004; //提交关卡表现数据 
    public const int RSP_BATTLE_WIPEOUT          = 50005; //扫荡副本 
    public const int RSP_CHAPTER_BOX             = 50006; //领取章节宝箱 
    //统计模块消息 
    public const int RSP_STATIS_BEGIN            = 51000;  //模块基础 
    public const int RSP_STATIS_SYNCDATA         = 51001; //拉取统计数据 
    public const int RSP_STATIS_GUIDE_DONE       = 51002; //完成引导 
    //排行模块消息 
    public const int RSP_RANK_BEGIN              = 52000;  //模块基础 
    public const int RSP_RANK_SYNCDATA           = 52001; //拉取排行数据 
    public const int RSP_FRIEND_SENDKEYGIFT      = 52002; //发送好友赠礼 
    public const int RSP_FRIEND_SYNCDATA         = 52003; //拉取好友数据 
    //公告模块消息 
    public const int RSP_ANNOUNCE_BEGIN          = 53000;  //模块基础 
    public const int RSP_ANNOUNCE_SYNCDATA       = 53001; //拉取公告数据 
    //通用消息模块消息
    public const int RSP_MESSAGE_BEGIN           = 54000;  //模块基础
	// PVP竞技
    public const int RSP_PVP_BEGIN               = 55000;         // 模块开始
    public const int RSP_PVP_MATCH               = 55001;         // 匹配
    public const int RSP_PVP_MATCH_CANCEL        = 55002;         // 取消匹配
    public const int RSP_PVP_SYNCRECORD          = 55003;         // 同步信息
    public const int RSP_PVP_QUERYRESULT         = 55004;         // 查询结果    
    public const int RSP_PVP_RECEIVEAWARDS       = 55005;         // 领取奖励




    //---------广播消息定义 -----------------
    //推送消息模块
    public const int PUSH_MSG_FORCE_RELOGIN      = 61001;
}


public class PackObjectMap : QsPackObjectMap
{
	public PackObjectMap()
	{
	}

	public override void InitUserPack()
	{
		//登录系统 
		PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_USER_LOGIN, typeof(ReqLoginPack.ReqUserLogin)); // 请求登录 
        PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_BIND_TOURIST, typeof(ReqLoginPack.ReqBindTourist)); // 请求绑定游客 
        PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_REFRESH_TOKEN, typeof(ReqLoginPack.ReqRefreshWXAccesToken)); // 请求刷新微信token 
        PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.REQ_REGISTER, typeof(ReqLoginPack.ReqRegister)); // 请求注册 

        //玩家系统 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_ROLE_INFO, typeof(ReqRolePack.ReqRoleInfo)); // 请求玩家基础信息 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_USE_KEY, typeof(ReqRolePack.ReqUseKey)); // 请求使用key 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_REFRESH_KEY, typeof(ReqRolePack.ReqRefreshKey)); // 请求刷新key 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_UPLOAD_ERROR_LOG, typeof(ReqRolePack.ReqUploadErrorLog)); // 客户端错误日志上报 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_SET_ROLE_INFO, typeof(ReqRolePack.ReqSetRoleInfo)); // 玩家资料设置 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_UPLOAD_CUSTOMEVENT, typeof(ReqRolePack.ReqUploadCustomEvent)); // 客户端自定义事件上报 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_ROLE_RENAME, typeof(ReqRolePack.ReqRoleRename)); // 请求修改游戏名 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_ROLE_REICON, typeof(ReqRolePack.ReqRoleReicon)); // 请求修改头像   
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_ROLE_GENNAME, typeof(ReqRolePack.ReqRoleGenName)); // 请求随机生成名字   
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.REQ_ROLE_InviteFriendCnt, typeof(ReqRolePack.ReqRoleInviteFriendCnt)); // 请求邀请好友数量   

        //骑士系统 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNCDATA, typeof(ReqKnightPack.ReqKnightSyncData)); //拉取骑士数据 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_UPGRADE, typeof(ReqKnightPack.ReqKnightUpgrade)); //升级骑士属性 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_BUY, typeof(ReqKnightPack.ReqKnightBuy)); //招募一个骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_ACTIVATE, typeof(ReqKnightPack.ReqKnightActivate)); //激活骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNC_GEMS, typeof(ReqKnightPack.ReqKnightSyncGems)); //骑士安装/卸载符文 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SELECT, typeof(ReqKnightPack.ReqKnightSelect)); //切换骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.REQ_KNIGHT_SYNC_EQUIPS, typeof(ReqKnightPack.ReqKnightSyncEquips)); //骑士安装/卸载装备 

        //宠物系统 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.REQ_PET_SYNCDATA, typeof(ReqPetPack.ReqPetSyncData)); //拉取宠物数据 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.REQ_PET_UPGRADE, typeof(ReqPetPack.ReqPetUpgrade)); //升级宠物属性 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.REQ_PET_BUY, typeof(ReqPetPack.ReqPetBuy)); //招募一个宠物 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.REQ_PET_ACTIVATE, typeof(ReqPetPack.ReqPetActivate)); //激活宠物 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.REQ_PET_SELECT, typeof(ReqPetPack.ReqPetSelect)); //选择宠物出战或休息 

        //邮件系统 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_SYNCDATA, typeof(ReqMailPack.ReqMailSyncData)); //拉取邮件数据 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_RECEIVE, typeof(ReqMailPack.ReqMailReceive)); //领取邮件 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_MAIL_RECEIVEALL, typeof(ReqMailPack.ReqMailReceiveAll)); //一键领取邮件 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.REQ_FB_NOTICEREWARD, typeof(ReqMailPack.ReqNoticeFBReward)); //邮件fb通知邮件 

        //背包系统 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_PROP_SYNCDATA, typeof(ReqPropPack.ReqPropSyncData)); //拉取道具数据 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_PROP_USE, typeof(ReqPropPack.ReqPropUse)); //道具使用 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_EQUIP_SYNCDATA, typeof(ReqPropPack.ReqEquipSyncData)); //拉取装备数据 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_EQUIP_UPGRADE, typeof(ReqPropPack.ReqEquipUpgrade)); //装备升级 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_PROP_SELL, typeof(ReqPropPack.ReqPropSell)); //出售道具 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.REQ_EQUIPFRAG_COMB, typeof(ReqPropPack.ReqEquipFragComb)); //装备碎片合成 

        //商城系统
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_BUY_ITEM, typeof(ReqMallPack.ReqBuyItem)); // 请求购买商品
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_LOTTERY_INFO, typeof(ReqMallPack.ReqLotteryInfo)); // 请求抽奖数据
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_LOTTERY_ITEM, typeof(ReqMallPack.ReqLotteryItem)); // 请求抽奖
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_RANDOM_PROP, typeof(ReqMallPack.ReqRandomProp)); // 请求道具
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_STORE_SYNCDATA, typeof(ReqMallPack.ReqSyncData)); //商店列表
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_QUERY_DIAMOND, typeof(ReqLoginPack.ReqQueryDiamond)); //查询钻石
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_GET_RIRSTPAY, typeof(ReqMallPack.ReqGetFirstPay)); //领取首充奖励
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_APPSTORE_PAY, typeof(ReqMallPack.ReqAppStorePay)); // appstore订单
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_EXCHANGE_CODE, typeof(ReqMallPack.ReqExchangeCode)); // 礼品码领取
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_GET_VIPGIFT, typeof(ReqMallPack.ReqGetVipGift)); // 领取vip充值礼包
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_ACTIVITY_PROGRESS, typeof(ReqMallPack.ReqActivityProgress)); // 领取活动进度请求
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.REQ_ACTIVITY_CLAIM, typeof(ReqMallPack.ReqActivityClaim)); // 领取活动

        //宝石系统 
        PushPackObject((int)PackDefine.GEM_MODULE, (int)PackDefine.REQ_GEM_UPGRADE, typeof(ReqGemPack.ReqGemUpgrade)); //宝石升级 

        //任务系统 
        PushPackObject((int)PackDefine.TASK_MODULE, (int)PackDefine.REQ_TASK_SYNCDATA, typeof(ReqTaskPack.ReqTaskSyncData)); //拉取任务数据 
        PushPackObject((int)PackDefine.TASK_MODULE, (int)PackDefine.REQ_TASK_REWARD, typeof(ReqTaskPack.ReqTaskReward)); //领取任务奖励 

        //签到系统 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.REQ_SIGNIN_SYNCDATA, typeof(ReqSignInPack.ReqSignInSyncData)); //拉取签到数据 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.REQ_SIGNIN_TAKEGIFT, typeof(ReqSignInPack.ReqSignInTakeGift)); //每日签到领取奖励 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.REQ_MAINLINE_TAKEGIFT, typeof(ReqSignInPack.ReqMainLineTakeGift)); //新手签到领取奖励 

        //战斗系统 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_SYNCDATA, typeof(ReqBattlePack.ReqBattleSyncData)); //拉取战斗数据 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_ENTER_BATTLE, typeof(ReqBattlePack.ReqEnterBattle)); //进入副本 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_RESURRECT, typeof(ReqBattlePack.ReqBattleResurrect)); //副本复活 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_UPLOAD_GAMEDATA, typeof(ReqBattlePack.ReqUploadGameData)); //提交关卡表现数据 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_BATTLE_WIPEOUT, typeof(ReqBattlePack.ReqWipeOut)); //扫荡副本 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.REQ_CHAPTER_BOX, typeof(ReqBattlePack.ReqChapterBox)); //领取章节宝箱 

        //统计系统 
        PushPackObject((int)PackDefine.STATIS_MODULE, (int)PackDefine.REQ_STATIS_SYNCDATA, typeof(ReqStatisPack.ReqStatisSyncData)); //拉取统计数据 
        PushPackObject((int)PackDefine.STATIS_MODULE, (int)PackDefine.REQ_STATIS_GUIDE_DONE, typeof(ReqStatisPack.ReqStatisGuideDone)); //引导做完 

        //排行系统 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.REQ_RANK_SYNCDATA, typeof(ReqRankPack.ReqRankSyncData)); //拉取排行数据 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.REQ_FRIEND_SYNCDATA, typeof(ReqRankPack.ReqFriendSyncData)); //拉取好友数据 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.REQ_FRIEND_SENDKEYGIFT, typeof(ReqRankPack.ReqFriendSendKeyGift)); //发送好友赠礼 

        //公告系统 
        PushPackObject((int)PackDefine.ANNOUNCE_MODULE, (int)PackDefine.REQ_ANNOUNCE_SYNCDATA, typeof(ReqAnnouncePack.ReqAnnounceSyncData)); //拉取公告数据 
		
		// PVP
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.REQ_PVP_MATCH, typeof(ReqPvpPack.ReqMatch)); // 匹配
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.REQ_PVP_MATCH_CANCEL, typeof(ReqPvpPack.ReqMatchCancel)); // 取消匹配
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.REQ_PVP_SYNCRECORD, typeof(ReqPvpPack.ReqSyncRecords)); // 同步数据
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.REQ_PVP_QUERYRESULT, typeof(ReqPvpPack.ReqQueryResult)); // 查询结果
        PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.REQ_PVP_RECEIVEAWARDS, typeof(ReqPvpPack.ReqReceiveAwards)); // 领取奖励

        //登录系统 
        PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.RSP_USER_LOGIN, typeof(RspLoginPack.RspUserLogin)); // 请求玩家登录 
		PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.RSP_BIND_TOURIST, typeof(RspLoginPack.RspBindTourist)); // 请求绑定游客 
		PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.RSP_REFRESH_TOKEN, typeof(RspLoginPack.RspRefreshWXAccessToken)); // 请求刷新微信token 
		PushPackObject((int)PackDefine.LOGIN_MODULE, (int)PackDefine.RSP_REGISTER, typeof(RspLoginPack.RspRegister)); // 请求注册 

		//玩家系统 
		PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_ROLE_INFO, typeof(RspRolePack.RspRoleInfo)); // 请求玩家基础信息 
		PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_USE_KEY, typeof(RspRolePack.RspUseKey)); // 请求使用eky 
		PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_REFRESH_KEY, typeof(RspRolePack.RspRefreshKey)); // 请求刷新eky 
		PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_SET_ROLE_INFO, typeof(RspRolePack.RspSetRoleInfo)); // 玩家资料设置 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_ROLE_RENAME, typeof(RspRolePack.RspRoleRename)); // 返回修改游戏名 
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_ROLE_REICON, typeof(RspRolePack.RspRoleReicon)); // 返回修改头像   
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_ROLE_GENNAME, typeof(RspRolePack.RspRoleGenName)); // 返回随机生成名字   
        PushPackObject((int)PackDefine.ROLE_MODULE, (int)PackDefine.RSP_ROLE_InviteFriendCnt, typeof(RspRolePack.RspRoleInviteFriendCnt)); // 返回邀请好友数量   

        //骑士系统 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_SYNCDATA, typeof(RspKnightPack.RspKnightSyncData)); //拉取骑士数据 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_UPGRADE, typeof(RspKnightPack.RspKnightUpgrade)); //升级骑士属性 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_BUY, typeof(RspKnightPack.RspKnightBuy)); //招募一个骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_ACTIVATE, typeof(RspKnightPack.RspKnightActivate)); //激活骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_SYNC_GEMS, typeof(RspKnightPack.RspKnightSyncGems)); //骑士安装/卸载符文 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_SELECT, typeof(RspKnightPack.RspKnightSelect)); //切换骑士 
        PushPackObject((int)PackDefine.KNIGHT_MODULE, (int)PackDefine.RSP_KNIGHT_SYNC_EQUIPS, typeof(RspKnightPack.RspKnightSyncEquips)); //骑士安装/卸载装备 

        //宠物系统 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.RSP_PET_SYNCDATA, typeof(RspPetPack.RspPetSyncData)); //拉取宠物数据 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.RSP_PET_UPGRADE, typeof(RspPetPack.RspPetUpgrade)); //升级宠物属性 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.RSP_PET_BUY, typeof(RspPetPack.RspPetBuy)); //招募一个宠物 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.RSP_PET_ACTIVATE, typeof(RspPetPack.RspPetActivate)); //激活宠物 
        PushPackObject((int)PackDefine.PET_MODULE, (int)PackDefine.RSP_PET_SELECT, typeof(RspPetPack.RspPetSelect)); //选择宠物出战或休息 

        //邮件系统 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.RSP_MAIL_SYNCDATA, typeof(RspMailPack.RspMailSyncData)); //拉取邮件数据 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.RSP_MAIL_RECEIVE, typeof(RspMailPack.RspMailReceive)); //领取邮件 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.RSP_MAIL_RECEIVEALL, typeof(RspMailPack.RspMailReceiveAll)); //一键领取邮件 
        PushPackObject((int)PackDefine.MAIL_MODULE, (int)PackDefine.RSP_FB_NOTICEREWARD, typeof(RspMailPack.RsqNoticeFBReward)); //邮件fb通知邮件 

        //背包系统 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_PROP_SYNCDATA, typeof(RspPropPack.RspPropSyncData)); //拉取道具数据 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_PROP_USE, typeof(RspPropPack.RspPropUse)); //道具使用 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_EQUIP_SYNCDATA, typeof(RspPropPack.RspEquipSyncData)); //拉取装备数据 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_EQUIP_UPGRADE, typeof(RspPropPack.RspEquipUpgrade)); //装备升级 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_PROP_SELL, typeof(RspPropPack.RspPropSell)); //出售道具 
        PushPackObject((int)PackDefine.BAG_MODULE, (int)PackDefine.RSP_EQUIPFRAG_COMB, typeof(RspPropPack.RspEquipFragComb)); //装备碎片合成 

        //商城系统 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_BUY_ITEM, typeof(RspMallPack.RspBuyItem)); //购买商品 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_LOTTERY_INFO, typeof(RspMallPack.RspLotteryInfo)); //抽奖数据 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_LOTTERY_ITEM, typeof(RspMallPack.RspLotteryItem)); //抽奖 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_RANDOM_PROP, typeof(RspMallPack.RspRandomProp)); //领取道具 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_STORE_SYNCDATA, typeof(RspMallPack.RspSyncData)); //商店列表 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_QUERY_DIAMOND, typeof(RspLoginPack.RspQueryDiamond)); //查询钻石 
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_GET_RIRSTPAY, typeof(RspMallPack.RspGetFirstPay)); //领取首充奖励
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_APPSTORE_PAY, typeof(RspMallPack.RspAppStorePay)); // appstore订单
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_EXCHANGE_CODE, typeof(RspMallPack.RspExchangeCode)); // 礼品码领取
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_GET_VIPGIFT, typeof(RspMallPack.RspGetVipGift)); // 领取vip充值礼包
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_ACTIVITY_PROGRESS, typeof(RspMallPack.RspActivityProgress)); // 领取活动进度回复
        PushPackObject((int)PackDefine.MALL_MODULE, (int)PackDefine.RSP_ACTIVITY_CLAIM, typeof(RspMallPack.RspActivityClaim)); // 领取活动

        //宝石系统 
        PushPackObject((int)PackDefine.GEM_MODULE, (int)PackDefine.RSP_GEM_UPGRADE, typeof(RspGemPack.RspGemUpgrade)); //宝石升级 

        //任务系统 
        PushPackObject((int)PackDefine.TASK_MODULE, (int)PackDefine.RSP_TASK_SYNCDATA, typeof(RspTaskPack.RspTaskSyncData)); //拉取任务数据 
        PushPackObject((int)PackDefine.TASK_MODULE, (int)PackDefine.RSP_TASK_REWARD, typeof(RspTaskPack.RspTaskReward)); //领取任务奖励 

        //签到系统 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.RSP_SIGNIN_SYNCDATA, typeof(RspSignInPack.RspSignInSyncData)); //拉取签到数据 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.RSP_SIGNIN_TAKEGIFT, typeof(RspSignInPack.RspSignInTakeGift)); //每日签到领取奖励 
        PushPackObject((int)PackDefine.SIGNIN_MODULE, (int)PackDefine.RSP_MAINLINE_TAKEGIFT, typeof(RspSignInPack.RspMainLineTakeGift)); //新手签到领取奖励 

        //战斗系统 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_BATTLE_SYNCDATA, typeof(RspBattlePack.RspBattleSyncData)); //拉取战斗数据 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_ENTER_BATTLE, typeof(RspBattlePack.RspEnterBattle)); //进入副本 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_BATTLE_RESURRECT, typeof(RspBattlePack.RspBattleResurrect)); //副本复活 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_UPLOAD_GAMEDATA, typeof(RspBattlePack.RspUploadGameData)); //提交关卡表现数据 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_BATTLE_WIPEOUT, typeof(RspBattlePack.RspWipeOut)); //扫荡副本 
        PushPackObject((int)PackDefine.BATTLE_MODULE, (int)PackDefine.RSP_CHAPTER_BOX, typeof(RspBattlePack.RspChapterBox)); //领取章节宝箱 

        //统计系统 
        PushPackObject((int)PackDefine.STATIS_MODULE, (int)PackDefine.RSP_STATIS_SYNCDATA, typeof(RspStatisPack.RspStatisSyncData)); //拉取统计数据 
        PushPackObject((int)PackDefine.STATIS_MODULE, (int)PackDefine.RSP_STATIS_GUIDE_DONE, typeof(RspStatisPack.RspStatisGuideDone)); //完成引导 

        //排行系统 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.RSP_RANK_SYNCDATA, typeof(RspRankPack.RspRankSyncData)); //拉取排行数据 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.RSP_FRIEND_SYNCDATA, typeof(RspRankPack.RspFriendSyncData)); //拉取好友数据 
        PushPackObject((int)PackDefine.RANK_MODULE, (int)PackDefine.RSP_FRIEND_SENDKEYGIFT, typeof(RspRankPack.RspFriendSendKeyGift)); //发送好友赠礼 

        //公告系统 
        PushPackObject((int)PackDefine.ANNOUNCE_MODULE, (int)PackDefine.RSP_ANNOUNCE_SYNCDATA, typeof(RspAnnouncePack.RspAnnounceSyncData)); //拉取公告数据 
		
		// PVP
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.RSP_PVP_MATCH, typeof(RspPvpPack.RspMatch)); // 匹配
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.RSP_PVP_MATCH_CANCEL, typeof(RspPvpPack.RspMatchCancel)); // 取消匹配
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.RSP_PVP_SYNCRECORD, typeof(RspPvpPack.RspSyncRecords)); // 同步数据
		PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.RSP_PVP_QUERYRESULT, typeof(RspPvpPack.RspQueryResult)); // 查询结果
        PushPackObject((int)PackDefine.PVP_MODULE, (int)PackDefine.RSP_PVP_RECEIVEAWARDS, typeof(RspPvpPack.RspReceiveAwards)); // 领取奖励

        //推送消息模块 
        PushPackObject((int)PackDefine.PUSH_MSG_MODULE, (int)PackDefine.PUSH_MSG_FORCE_RELOGIN, typeof(PushMsgPack.ForceReLogin)); // 玩家异地登录通知，重新做一下登录 

	}
}
