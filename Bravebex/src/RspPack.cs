/// <summary>
/// Base response that adds a state byte to BasePack; every response packet in these files derives
/// from it.
/// </summary>
public class RspPack : BasePack
{
    public byte state;
}
