/// <summary>
/// 网络管理器
/// The game's QsNetManager: one per process, with the game's pack map (PackObjectMap).
/// </summary>
public class NetManager : QsNetManager
{
    private static readonly NetManager instance = new NetManager();

    public static NetManager Instance()
    {
        return instance;
    }

    private NetManager()
    {
    }

    public override QsPackObjectMap createPackMap()
    {
        return new PackObjectMap();
    }
}
