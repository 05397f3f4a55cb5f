/// <summary>
/// 使用方式：FirstEventNodeLogger.Ins.DoLog(FirstEventNodeLogger.CustomEvent.FirstLottery10);
/// 记录关键节点：首次10连抽成功、首次使用宠物技能成功、第一次战胜BOSS、第一次装备任意两件装备
/// </summary>
using IxvaZo;
using FendaTix;
using UnityEngine;

/// <summary>
/// Public, so other instances can be made besides the shared one exposed through Ins.
/// </summary>
public class FirstEventNodeLogger 
{
    /// <summary>
    /// 自定义事件名
    /// </summary>
    public class CustomEvent
    {
        /// <summary>
        /// 首次10连抽成功
        /// </summary>
        public const string FirstLottery10 = "FirstLottery10";

        /// <summary>
        /// 首次使用宠物技能成功
        /// </summary>
        public const string FirstUsePetSkill = "FirstUsePetSkill";

        /// <summary>
        /// 第一次战胜BOSS
        /// </summary>
        public const string FirstMeetBoss = "FirstMeetBoss";

        /// <summary>
        /// 第一次装备任意两件装备
        /// </summary>
        public const string FirstPutOnEquip = "FirstPutOnEquip";
    }

    public FirstEventNodeLogger()
    {
        
    }

    /// <summary>
    /// Created eagerly when the type is first used; Ins always returns this same object.
    /// </summary>
    private static readonly FirstEventNodeLogger instance = new FirstEventNodeLogger();

    public static FirstEventNodeLogger Ins
    {
        get { return instance; }
    }

    /// <summary>
    /// 记录
    /// </summary>
    /// <param name="customEvent"></param>
    public void DoLog(string customEvent)
    {
        // When the player is not logged in or networking is disabled, the event is dropped rather
        // than queued for later.
        if (Player.Ins.IsLoggedIn && NetManager.Instance().IsEnabled())
        {
            ReqRolePack.ReqUploadCustomEvent pack = new ReqRolePack.ReqUploadCustomEvent();
            pack.playerID = Player.Ins.PlayerID;
            pack.deviceID = Player.Ins.DeviceID;

            // The pack captures the active knight's stats at the moment of the call; fight value
            // is cast to int, so 1234.9 is sent as 1234.
            KnightData knight = Player.Ins.Asset.ActiveKnight;
            pack.customEvent = customEvent;
            pack.fightValue = (int)knight.FinalAbility;
            pack.knightID = knight.ProtoID;
            pack.kngihtLv = knight.LevelNumber;
            pack.knightStar = knight.StarLevelNumber;
            PetData pet = Player.Ins.Asset.ActivePet;
            // With no active pet, the pet fields keep the pack's default values.
            if (pet != null)
            {
                pack.petID = pet.ProtoID;
                pack.petLv = pet.LevelNumber;
                pack.petStar = pet.StarLevelNumber;
            }
            // battleCount receives the ProtoID of the pending normal-mode battlefield, and keeps
            // its default when there is none.
            BattleField field = BattleUtilities.GetPendingField((int) BattleType.BT_Normal);
            if (field != null)
            {
                pack.battleCount = field.ProtoID;
            }
            pack.coin = Player.Ins.Asset.Coin.Number;
            pack.diamond = Player.Ins.Asset.Diamond.Number;
            // The pack text is written to the debug log only in dev mode; the pack is sent either
            // way.
            if (RuntimeGlobalVariables.IsDevModeEnable)
                Debuger.Log("FirstEvent doLog " + pack.ToString());
            NetManager.Instance().SendPack(pack);
        }
    }
}
