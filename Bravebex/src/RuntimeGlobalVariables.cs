/*
 * Holds process-wide static switches and server connection settings that other code reads and
 * writes at runtime; the server address, port and key start unset, as null and 0.
 */
using UnityEngine;

public class RuntimeGlobalVariables
{
    public static bool IsExchangeEnable = true;
    public static bool IsFirstGuidingBattle = false;

    public static bool IsDevModeEnable = false;
    public static bool IsFacebookShareOpen = true;
    public static bool IsRechargeOpen = true;
    public static bool IsShowServerListPage = false;
    public static string MainServerIP;
    public static int MainServerPort;
    public static string CryptoKey;
}
