/// <summary>
/// Holds fixed English descriptions for tracked player actions, some with placeholders meant to be
/// filled by string.Format, plus two integer constants.
/// </summary>
class QsTrackInfo
{
    public const string Recharge = "Recharge in the shop";
    /// <summary>
    /// Takes two format arguments; string.Format given fewer throws FormatException.
    /// </summary>
    public const string ComplecteTask = "Complete the Task: {0} ({1})";
    public const string Checkin = "Checkin";
    public const string OpenBattleChest = "Open battle chest";
    public const string PvpWin = "PvP Win";
    public const string BattlePickup = "Pick up in a battle";
    public const string LoginReward = "Login reward";
    /// <summary>
    /// Takes three format arguments, {0} to {2}.
    /// </summary>
    public const string Mail = "{0} {1} send:{2}";
    /// <summary>
    /// The buy and upgrade texts each take one argument in {0}.
    /// </summary>
    public const string BuyKnight = "Buy Knight: {0}";
    public const string UpgradeKnight = "Upgrade Knight: {0}";
    public const string BuyPet = "Buy Pet: {0}";
    public const string UpgradePet = "Upgrade Pet: {0}";
    public const string BuySomething = "Buy {0} in the shop";
    public const string BuyVipGift = "Buy gift of vip{0}";
    public const string DrawChestOnce = "Draw chest once in the shop";
    public const string DrawChestTenTimes = "Draw chest ten times in the shop";
    public const string BattleRevive = "Battle revive";
    public const string PvpMatch = "PvP Match";
    public const string ChangeName = "ChangeName";
    public const string MainTask = "MainTask";

    public const int TaskCompleted = 3;
    public const int TaskAchieved = 4;
}
