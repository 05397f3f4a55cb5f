// 网络事件ID表: the older names that packs and operations still use for the module and command
// ids of PackDefine. Every value is joined to the PackDefine constant of the same packet.

/// <summary>
/// 模块ID (SetPacketID的第一个参数)
/// </summary>
public static class eNetEvent
{
    /// <summary>
    /// Each constant takes its value from PackDefine at compile time, so a change in PackDefine
    /// carries over to every alias here, and the constants can serve as switch case labels.
    /// </summary>
    public const int Role   = PackDefine.ROLE_MODULE;
    public const int Pet    = PackDefine.PET_MODULE;
    /// <summary>
    /// The bag module carries both the prop and the equip requests that ePropEvent lists, including
    /// equipment sync, upgrade and fragment combining.
    /// </summary>
    public const int Prop   = PackDefine.BAG_MODULE;
    public const int Mall   = PackDefine.MALL_MODULE;
    /// <summary>
    /// EMODID.ACTIVITY holds this same value, so the activity packs of TaskHub and the task events
    /// share one module id.
    /// </summary>
    public const int Task   = PackDefine.TASK_MODULE;
    public const int SignIn = PackDefine.SIGNIN_MODULE;
    public const int Statis = PackDefine.STATIS_MODULE;
    public const int Rank   = PackDefine.RANK_MODULE;
    public const int Pvp    = PackDefine.PVP_MODULE;
}

//玩家模块消息
public static class eRoleEvent
{
    /// <summary>
    /// The role group mixes request and reply ids, such as the invite-friend count pair at its end,
    /// so a name's eReq or eRsp prefix tells the direction.
    /// </summary>
    public const int eReqRoleInfo            = PackDefine.REQ_ROLE_INFO;
    public const int eReqRefreshKey          = PackDefine.REQ_REFRESH_KEY;
    public const int eReqUseKey              = PackDefine.REQ_USE_KEY;
    public const int eReqSetRoleInfo         = PackDefine.REQ_SET_ROLE_INFO;
    public const int eReqUploadErrorLog      = PackDefine.REQ_UPLOAD_ERROR_LOG;
    public const int eReqUploadCustomEvent   = PackDefine.REQ_UPLOAD_CUSTOMEVENT;
    public const int eReqRoleRename          = PackDefine.REQ_ROLE_RENAME;
    public const int eReqRoleReIcon          = PackDefine.REQ_ROLE_REICON;
    public const int eReqRoleGenName         = PackDefine.REQ_ROLE_GENNAME;
    public const int eReqRoleInviteFriendCnt = PackDefine.REQ_ROLE_InviteFriendCnt;
    public const int eRspRoleInviteFriendCnt = PackDefine.RSP_ROLE_InviteFriendCnt;
}

//宠物模块消息
public static class ePetEvent
{
    public const int eReqPetSyncData = PackDefine.REQ_PET_SYNCDATA;
    public const int eReqPetUpgrade  = PackDefine.REQ_PET_UPGRADE;
    public const int eReqPetBuy      = PackDefine.REQ_PET_BUY;
    public const int eReqPetActivate = PackDefine.REQ_PET_ACTIVATE;
    public const int eReqPetSelect   = PackDefine.REQ_PET_SELECT;
}

//背包模块消息
public static class ePropEvent
{
    public const int eReqPropSyncData  = PackDefine.REQ_PROP_SYNCDATA;
    public const int eReqPropUse       = PackDefine.REQ_PROP_USE;
    public const int eReqEquipSyncData = PackDefine.REQ_EQUIP_SYNCDATA;
    public const int eReqEquipUpgrade  = PackDefine.REQ_EQUIP_UPGRADE;
    public const int eReqPropSell      = PackDefine.REQ_PROP_SELL;
    public const int eReqEquipFragComb = PackDefine.REQ_EQUIPFRAG_COMB;
}

//商城模块消息
public static class eMallEvent
{
    /// <summary>
    /// This is the same value as MallPack.eBuyItem. Two names for one id cannot both be case labels
    /// in one switch, because the compiler rejects duplicate case values.
    /// </summary>
    public const int eReqBuyItem          = PackDefine.REQ_BUY_ITEM;
    public const int eReqLotteryInfo      = PackDefine.REQ_LOTTERY_INFO;
    public const int eReqLotteryItem      = PackDefine.REQ_LOTTERY_ITEM;
    public const int eReqRandomProp       = PackDefine.REQ_RANDOM_PROP;
    /// <summary>
    /// This is the same value as MallPack.eSyncData, so the store sync has two names.
    /// </summary>
    public const int eReqSyncData         = PackDefine.REQ_STORE_SYNCDATA;
    public const int eReqNoticeFirstPay   = PackDefine.REQ_GET_RIRSTPAY;
    public const int eReqAppStorePay      = PackDefine.REQ_APPSTORE_PAY;
    public const int eReqExchangeCode     = PackDefine.REQ_EXCHANGE_CODE;
    public const int eReqVipGift          = PackDefine.REQ_GET_VIPGIFT;
    /// <summary>
    /// The activity progress and claim requests are listed with the mall events, although
    /// EMODID.ACTIVITY points at the task module. The module id that goes with them is set where
    /// they are sent.
    /// </summary>
    public const int eReqActivityProgress = PackDefine.REQ_ACTIVITY_PROGRESS;
    public const int eReqActivityClaim    = PackDefine.REQ_ACTIVITY_CLAIM;
}

//任务模块消息
public static class eTaskEvent
{
    /// <summary>
    /// These two ids equal ActivityPack.eSyncData and ActivityPack.eReceiveReward.
    /// </summary>
    public const int eReqTaskSyncData = PackDefine.REQ_TASK_SYNCDATA;
    public const int eReqTaskReward   = PackDefine.REQ_TASK_REWARD;
}

//签到模块消息
public static class eSignInEvent
{
    public const int eReqSignInSyncData    = PackDefine.REQ_SIGNIN_SYNCDATA;
    public const int eReviewSignInTakeGift = PackDefine.REQ_SIGNIN_TAKEGIFT;
    public const int eReqMainLineTakeGift  = PackDefine.REQ_MAINLINE_TAKEGIFT;
}

//统计模块消息
public static class eStatisEvent
{
    public const int eReqStatisInfo = PackDefine.REQ_STATIS_SYNCDATA;
    public const int eReqGuideDone  = PackDefine.REQ_STATIS_GUIDE_DONE;
    /// <summary>
    /// The statistics group also holds the reply id to its sync request, so a handler can match it
    /// without PackCmd.
    /// </summary>
    public const int eRspStatisInfo = PackDefine.RSP_STATIS_SYNCDATA;
}

//排行模块消息
public static class eRankEvent
{
    public const int eReqRankSyncData      = PackDefine.REQ_RANK_SYNCDATA;
    public const int eReqFriendSendKeyGift = PackDefine.REQ_FRIEND_SENDKEYGIFT;
    public const int eReqFriendSyncData    = PackDefine.REQ_FRIEND_SYNCDATA;
    /// <summary>
    /// Every rank and friend request here has its reply listed beside it.
    /// </summary>
    public const int eRspRankSyncData      = PackDefine.RSP_RANK_SYNCDATA;
    public const int eRspFriendSendKeyGift = PackDefine.RSP_FRIEND_SENDKEYGIFT;
    public const int eRspFriendSyncData    = PackDefine.RSP_FRIEND_SYNCDATA;
}

// PVP竞技
public static class ePvpEvent
{
    public const int eReqMatch         = PackDefine.REQ_PVP_MATCH;
    public const int eReqMatchCancel   = PackDefine.REQ_PVP_MATCH_CANCEL;
    public const int eReqSyncRecords   = PackDefine.REQ_PVP_SYNCRECORD;
    public const int eReqQueryResult   = PackDefine.REQ_PVP_QUERYRESULT;
    public const int eReqReceiveAwards = PackDefine.REQ_PVP_RECEIVEAWARDS;
}

/// <summary>
/// 模块类型, as the test tools switch on QsEvent.GetModelType().
/// </summary>
public enum PackModelType
{
    /// <summary>
    /// The enum names only four modules. A module id from GetModelType that is not listed still
    /// casts to PackModelType, but it matches no named member, so a switch sends it to default.
    /// </summary>
    LoginModelType  = PackDefine.LOGIN_MODULE,
    RoleModelType   = PackDefine.ROLE_MODULE,
    KnightModelType = PackDefine.KNIGHT_MODULE,
    MallModelType   = PackDefine.MALL_MODULE,
}

/// <summary>
/// 命令ID, as QsEvent.GetPackCmd() gives it.
/// </summary>
public enum PackCmd
{
    /// <summary>
    /// Most members are replies to requests, and each reply's name ends in Result.
    /// </summary>
    eRspLoginResult          = PackDefine.RSP_USER_LOGIN,
    eRspBindTouristResult    = PackDefine.RSP_BIND_TOURIST,
    eRspRoleInfoResult       = PackDefine.RSP_ROLE_INFO,
    eRspRefreshKeyResult     = PackDefine.RSP_REFRESH_KEY,
    eRspUseKeyResult         = PackDefine.RSP_USE_KEY,
    eRspKnightSyncDataResult = PackDefine.RSP_KNIGHT_SYNCDATA,
    eRspKnightUpgradeResult  = PackDefine.RSP_KNIGHT_UPGRADE,
    eRspBuyItemResult        = PackDefine.RSP_BUY_ITEM,
    eRspLotteryInfoResult    = PackDefine.RSP_LOTTERY_INFO,
    eRspLotteryItemResult    = PackDefine.RSP_LOTTERY_ITEM,
    /// <summary>
    /// This is a server push, not a reply to any request. Its value comes from PackDefine's push
    /// range.
    /// </summary>
    eNotifyForceRelog        = PackDefine.PUSH_MSG_FORCE_RELOGIN,
}

/// <summary>
/// 模块ID / 命令ID of the login and role operations (IxvaZo.Player).
/// </summary>
public static class Mod
{
    /// <summary>
    /// The login module appears only here and in PackModelType. eNetEvent has no login entry.
    /// </summary>
    public const int LoginMod_Login = PackDefine.LOGIN_MODULE;
    public const int RoleMod_Role   = PackDefine.ROLE_MODULE;
}

public static class Cmd
{
    /// <summary>
    /// The ids come in request and reply pairs, each taken directly from PackDefine rather than
    /// computed with an offset.
    /// </summary>
    public const int LoginCmd_LoginReqCmd          = PackDefine.REQ_USER_LOGIN;
    public const int LoginCmd_LoginRspCmd          = PackDefine.RSP_USER_LOGIN;
    public const int LoginCmd_RefreshAccesTokenReq = PackDefine.REQ_REFRESH_TOKEN;
    public const int LoginCmd_RefreshAccesTokenRsp = PackDefine.RSP_REFRESH_TOKEN;
    public const int LoginCmd_RegisterReqCmd       = PackDefine.REQ_REGISTER;
    public const int LoginCmd_RegisterRspCmd       = PackDefine.RSP_REGISTER;
    public const int RoleCmd_Role_ReqInfoCmd       = PackDefine.REQ_ROLE_INFO;
    public const int RoleCmd_Role_RspInfoCmd       = PackDefine.RSP_ROLE_INFO;
    public const int RoleCmd_Role_ReqSetSelfCmd    = PackDefine.REQ_SET_ROLE_INFO;
    public const int RoleCmd_Role_SetSelfRspCmd    = PackDefine.RSP_SET_ROLE_INFO;
}

/// <summary>
/// 战斗模块的请求/回应ID (OpBattleSync, OpBattleUpload).
/// </summary>
public static class Game_Server_cs
{
    /// <summary>
    /// Only the battle command ids are here. The module id these battle operations use is not in
    /// this group.
    /// </summary>
    public const int ReqBattleSyncData = PackDefine.REQ_BATTLE_SYNCDATA;
    public const int RspBattleSyncData = PackDefine.RSP_BATTLE_SYNCDATA;
    public const int ReqSubmitGameData = PackDefine.REQ_UPLOAD_GAMEDATA;
    public const int RspSubmitGameData = PackDefine.RSP_UPLOAD_GAMEDATA;
}

/// <summary>
/// 玩家模块 (KeyData): a reply id is the request id plus eRsp_Offset, as in PackDefine
/// (e.g. 11002 -> 41002).
/// </summary>
public static class QsNetModId
{
    /// <summary>
    /// This is the same value as eNetEvent.Role and Mod.RoleMod_Role.
    /// </summary>
    public const int Player = PackDefine.ROLE_MODULE;
}

public static class RoleOperationId
{
    /// <summary>
    /// These equal eRoleEvent.eReqRefreshKey and eReqUseKey. Their replies are found by adding
    /// eRsp_Offset, not by listing them.
    /// </summary>
    public const int eRefresh_Key = PackDefine.REQ_REFRESH_KEY;
    public const int eUse_Key     = PackDefine.REQ_USE_KEY;
    /// <summary>
    /// The difference between the starts of the role reply and request ranges. Adding it to a
    /// request id gives the matching reply only while each role reply sits at the same distance
    /// from its request as the ranges' starts do. PackCmd.eRspRefreshKeyResult names that reply
    /// directly.
    /// </summary>
    public const int eRsp_Offset  = PackDefine.RSP_ROLE_BEGIN - PackDefine.REQ_ROLE_BEGIN;
}

/// <summary>
/// 模块/命令ID of the task and mall hubs (TaskHub, TaskData, TradeHub, TradeData).
/// </summary>
public static class EMODID
{
    public const int MALL     = PackDefine.MALL_MODULE;
    /// <summary>
    /// Activity here means the task module. The activity packs below are the task sync and reward
    /// packets.
    /// </summary>
    public const int ACTIVITY = PackDefine.TASK_MODULE;
}

public static class MallPack
{
    /// <summary>
    /// Request and reply ids are listed as separate constants, unlike RoleOperationId, which
    /// derives the reply from an offset.
    /// </summary>
    public const int eBuyItem     = PackDefine.REQ_BUY_ITEM;
    public const int eBuyItemRsp  = PackDefine.RSP_BUY_ITEM;
    public const int eSyncData    = PackDefine.REQ_STORE_SYNCDATA;
    public const int eSyncDataRsp = PackDefine.RSP_STORE_SYNCDATA;
}

public static class ActivityPack
{
    /// <summary>
    /// These match eTaskEvent's two requests, and each is paired with its reply from PackDefine.
    /// </summary>
    public const int eSyncData         = PackDefine.REQ_TASK_SYNCDATA;
    public const int eSyncDataRsp      = PackDefine.RSP_TASK_SYNCDATA;
    public const int eReceiveReward    = PackDefine.REQ_TASK_REWARD;
    public const int eReceiveRewardRsp = PackDefine.RSP_TASK_REWARD;
}
