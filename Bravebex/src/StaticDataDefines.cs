using System;
using UnityEngine;

/// <summary>
/// 攻击后的反映
/// </summary>
public enum DamageResultType
{
    eNoHit = 0,                 //未命中。
    eNormal = 1,                //原始伤害。
    eCritical = 2,              //暴击伤害。                
    eAbsorb = 3,                //吸收伤害。
    eKill = 4,                  //需要斩杀。
}
/// <summary>
/// 需要计算的属性定义
/// </summary>
public enum ElementAttribute
{
    /// <summary>
    /// Values are powers of two, so elements combine with | and test with &amp;. Without [Flags],
    /// ToString of eWind | eFire prints "3".
    /// </summary>
    eNone = 0,
    eWind = 1,
    eFire = 2,
    eDark = 4,
    eWater = 8,
    eLight = 16,
}

/// <summary>
/// 对方坐标相对自身的左右朝向
/// </summary>
public enum FaceDirection
{
    /// <summary>
    /// The values are +1 and -1, so the direction can be multiplied straight into an x offset or
    /// speed.
    /// </summary>
    Right = 1,
    Left = -1,
}

public enum JumpState
{
    /// <summary>
    /// Every member other than eOnGround is 1 or more, so a nonzero value means the jump sequence
    /// has started.
    /// </summary>
    eOnGround = 0,
    eFirstJump = 1,
    eFirstJumpOffGround = 2,
    eSecondJump = 3,
}

/// <summary>
/// This is a struct, so reading it from a field or collection gives a copy. Changes to HitCount or
/// LastHitTime must be written back.
/// </summary>
public struct LongCombo
{
    public int HitCount;
    public float LastHitTime;
};

public struct ShortCombo
{
    public int Count;
    public int Ticket;
    public int AttackID;
}

/// <summary>
/// Values rise from None to Perfect, so grades can be compared as numbers.
/// </summary>
public enum GradeType
{
    None = 0,
    Good = 1,
    Great = 2,
    Perfect = 3,
}

public enum EnmServerType
{
    ST_JavaServer = 0,
    ST_CServer = 1,
}

public enum FendaTixType {
    Medium
}

public enum EPageAction
{
    Push,       //压入第一页
    PopUp,      //压入更靠前页面
    Switch,     //替换第一页面
    GoBack,     //弹出到之前的页面
}

public enum ENetModel
{
    eHttpNet = 0,       //Http模式
    eSockeNet,          //Socket模式
    eSockeNet2,         //Socket模式2
}

/// <summary>
/// 场景模式
/// </summary>
public enum SceneMode
{
    /// <summary>
    /// There are no explicit values: inserting a member renumbers every later one, which matters
    /// wherever these are stored or sent as ints.
    /// </summary>
    eBattleNormal,      //刷怪模式
    eBattleHard,        //挑战模式
    eCoinTraining,      //金币特训模式
    eGemTraining,       //宝石特训模式
    eEquipTraining,     //装备特训模式
    eInfnite,                   //无限战
    ePvpInfnite,        //pvp无限战
    eFinite,            //有限关卡
}

public enum QsType
{
    UnTyped = 0,
    Currency = 1,
    RMB = 2,
    Key = 3,
    Knight = 4,
    Pet = 5,
    SoulStone = 6,
    PromoteCer = 7,
    Equip = 8,
    Fragment = 9,
    EquipExpBook = 10,
    Gem = 11,
    /// <summary>
    /// Numbers 12 to 16 have no member, yet such values still cast to QsType without error.
    /// </summary>
    EquipSource = 17,
    WipeOutCard = 18,
    EndlessProps = 19,

    Trade = 20,
    Lottery = 21,
    Task = 22,

    BattleMode = 23,
    BattleChapter = 24,
    BattleField = 25,

    Concept = 26,
    PvpMode = 27,
    PvpArena = 28,

    PKArena = 29,
    All = 30,
    KnightLevel = 31,
    KnightStarLevel = 32,
}

//先随机，再兑换
public enum PropStoreType
{
    Random = 0,              //最下层代码随机分配
    Trade = 1,                 //由上层现兑换
}

public enum PropBuffUseType
{
    eFirst = 0,           //打一次
    eDead = 1,             //死一次 
    eCount = 2,            //计数
}


public enum DCTaskType {
    DC_GuideLine = 1,
    DC_MainLine = 2,
    DC_BranchLine = 3,
    DC_Daily = 4,
    DC_Activity = 5,
    DC_Other = 6,
}

/// <summary>
/// 性别
/// </summary>
public enum DCGender {
    DC_UNKNOWN = 0,
    DC_MALE = 1,
    DC_FEMALE = 2
}

/// <summary>
/// 数据上报模式
/// </summary>
public enum DCReportMode {
    /// <summary>
    /// 游客号生成后立即上报
    /// </summary>
    DC_DEFAULT = 1,
    /// <summary>
    /// 必须在登录成功后，上报数据
    /// </summary>
    DC_AFTER_LOGIN = 2
}

/// <summary>
/// 账号类型
/// </summary>
public enum DCAccountType {
    /// <summary>
    /// 游客
    /// </summary>
    DC_Anonymous = 0,
    /// <summary>
    /// 注册
    /// </summary>
    DC_Registered = 1,
    /// <summary>
    /// 新浪微博
    /// </summary>
    DC_SianWeibo = 2,
    /// <summary>
    /// QQ
    /// </summary>
    DC_QQ = 3,
    /// <summary>
    /// 腾讯微博
    /// </summary>
    DC_TencentWeibo = 4,
    /// <summary>
    /// 91
    /// </summary>
    DC_ND91 = 5,
    /// <summary>
    /// 自定义类型
    /// </summary>
    DC_Type1 = 6,
    DC_Type2 = 7,
    DC_Type3 = 8,
    DC_Type4 = 9,
    DC_Type5 = 10,
    DC_Type6 = 11,
    DC_Type7 = 12,
    DC_Type8 = 13,
    DC_Type9 = 14,
    DC_Type10 = 15,
}

/// <summary>
/// 属性修改者的接口
/// 相当于行为
/// </summary>
public interface IModifier
{    
    /// <summary>
    /// 使修改者作用在一个可修改对象身上
    /// 返回修改后的对象，也有可能直接返回参数origin本身
    /// </summary>
    /// <param name="origin">作用对象</param>
    /// <returns>IModifiable/修改后的对象</returns>
    IModifiable Apply(IModifiable origin);

    /// <summary>
    /// 积累另外一个修改者，将两个修改者合并为一个修改者
    /// </summary>
    /// <param name="mod">另外的修改者</param>
    void Accumulate(IModifier mod);

    /// <summary>
    /// 修改者的Modifier Id;
    /// </summary>
    int ModId { get; }

    /// <summary>
    /// 修改者的拥有者Id，拥有此修改者的对象的Id 
    /// </summary>
    int OwnerId { get; }
    IModifier Clone();
    string DebugDesc();
}

public interface IModifiable
{
    /// <summary>
    /// 可修改对象的Modifiable Id
    /// </summary>
    int ModId { get; }

    IModifiable Clone();
    string DebugDesc();
}
