using System;
using System.Globalization;

/// <summary>
/// 时间工具
/// Unix time stamps in seconds. ServerTimeStamp runs on the local clock from the offset that the
/// login reply sets; before that it is the local time. Server dates are UTC.
/// </summary>
public static class QsTimeUtil
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // 服务器时间与本地时间之差(秒)
    private static int s_ServerOffset = 0;

    public static int LocalTimeStamp
    {
        get { return (int)(DateTime.UtcNow - UnixEpoch).TotalSeconds; }
    }

    public static int ServerTimeStamp
    {
        get { return LocalTimeStamp + s_ServerOffset; }
        set { s_ServerOffset = value - LocalTimeStamp; }
    }

    // 当前时间(毫秒)
    public static long UnixNowTime()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

    public static DateTime StampToServerDate(int stamp)
    {
        return UnixEpoch.AddSeconds(stamp);
    }

    public static DateTime StampToLocalDate(int stamp)
    {
        return UnixEpoch.AddSeconds(stamp).ToLocalTime();
    }

    // 月份名称, 1 to 12
    public static string Month(int month)
    {
        return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
    }
}
