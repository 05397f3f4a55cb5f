/// <summary>
/// Gem response types; the upgrade response adds nothing beyond RspPack.
/// </summary>
public class RspGemPack
{

  public class GemInfo
  {
      public int id;
      public int num;
  }

  public class RspGemUpgrade : RspPack
  {
  }


}
