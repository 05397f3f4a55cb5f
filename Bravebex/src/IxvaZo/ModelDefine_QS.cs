namespace IxvaZo
{
    /// <summary>
    /// Names of the ids the battle operations use; the ids themselves are QsGUID's.
    /// </summary>
    public static class ModelDefine_QS
    {
        public const int Module_BattleModule = PackDefine.BATTLE_MODULE;

        public const int Prop_Coin = QsGUID.Coin;
        public const int Prop_Diamond = QsGUID.Diamond;
        public const int Prop_Key = QsGUID.Key;
        public const int Prop_WipeOutCard = QsGUID.PropsWipeOutCard;

        public const int BattleMode_Easy = QsGUID.BattleModeNormal;
        public const int BattleMode_Hard = QsGUID.BattleModeHard;
        public const int BattleMode_Adventure = QsGUID.BattleModeAdventure;
        public const int BattleMode_Training = QsGUID.BattleModeTraining;

        public const int MsgId_Max_Revive = QsGUID.BattleFieldResurgence;

        public const int StarLevel_3 = 3;
    }

    /// <summary>
    /// Chests are paid in diamonds; the legend chest is the gold lottery.
    /// </summary>
    public enum ItemId
    {
        Asset_Key = QsGUID.Key,
        Asset_Chest_Key = QsGUID.Diamond,
        Asset_Legend_Chest_Key = QsGUID.LotteryGold,
    }

    public enum BattleType
    {
        BT_Normal = QsGUID.BattleModeNormal,
    }

    /// <summary>
    /// Bits of GetPendingOpMask; a locked knight or pet reports only its enable bit.
    /// </summary>
    public enum PendingOp
    {
        NewGem = KnightData.Pop_EnableMask,
    }
}
