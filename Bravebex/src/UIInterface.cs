/// <summary>
/// 战斗UI入口: the battle HUD (ControlUIManager or PKControlUIManager) sets itself here while it lives.
/// </summary>
public static class UIInterface
{
	public static IUIInterface Instance;
}
