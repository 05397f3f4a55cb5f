/// <summary>
/// Values of BasePage.PageEvent.IntParam that a page is opened with.
/// </summary>
public static class EParamType
{
    // LotteryRewardPage's draw type 2: any count of rewards.
    public const int DailyPayCallBack = 2;
}
