/*
 * Base request that adds a device ID, empty by default, and GameMeta.Version.
 */
using System;

public class ReqPack : BasePack
{
    public string deviceID = string.Empty;
    public string version = GameMeta.Version;
}
