/// <summary>
/// Result of a server version check; ret starts at -1.
/// </summary>
public class ServerVersionResult
{
    public int ret = -1;
    public int new_ver;
    public int force_upgrade;
    public string msg = string.Empty;
    public string url = string.Empty;
}
