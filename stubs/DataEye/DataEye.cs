// Stand-in for the DataEye analytics SDK (DCAgent, DCAccount, DCLevels), written from the game's calls.
// Nothing is sent anywhere: each call is only recorded, in order, in DCAgent.Calls.
using System.Collections.Generic;

public class DCAgent
{
    /// <summary>Every call made to the SDK, as "Class.method(args)".</summary>
    public static readonly List<string> Calls = new List<string>();

    static readonly DCAgent instance = new DCAgent();

    internal static void Record(string call)
    {
        lock (Calls) Calls.Add(call);
    }

    public static DCAgent getInstance()
    {
        return instance;
    }

    public static void setDebugMode(bool debug)
    {
        Record("DCAgent.setDebugMode(" + debug + ")");
    }

    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
        Record("DCAgent.initWithAppIdAndChannelId(" + appId + "," + channelId + ")");
    }
}

public static class DCAccount
{
    public static void login(string accountId, string gameServer)
    {
        DCAgent.Record("DCAccount.login(" + accountId + "," + gameServer + ")");
    }

    public static void logout()
    {
        DCAgent.Record("DCAccount.logout()");
    }
}

public static class DCLevels
{
    public static void begin(string levelId)
    {
        DCAgent.Record("DCLevels.begin(" + levelId + ")");
    }

    public static void complete(string levelId)
    {
        DCAgent.Record("DCLevels.complete(" + levelId + ")");
    }

    public static void fail(string levelId, string failPoint)
    {
        DCAgent.Record("DCLevels.fail(" + levelId + "," + failPoint + ")");
    }
}
