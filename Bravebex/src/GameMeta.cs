/*
 * Process-wide static settings: version, server addresses, app identifiers and channel number.
 * They keep these defaults until GameMetaConf overwrites them, and VersionSimple shortens Version
 * through Utilities.ShortVersion.
 */
using System;
using IxvaZo;

public class GameMeta
{
    public static string Version = "_test_";
    public static string BundleServer = string.Empty;
    public static string HttpLogServer = string.Empty;
    public static string DataEyeAppID = string.Empty;
    public static string ServerName = string.Empty;
    public static string TestinAppID = string.Empty;
    public static string SplitBundleServer = string.Empty;
    public static string SplitBundleMD5 = string.Empty;
    public static int ChannelID;

    public static string VersionSimple()
    {
        return Utilities.ShortVersion(Version);
    }
};
