/// <summary>
/// The context the scene layers read; SceneManager sets it when it wakes.
/// </summary>
public static class SceneLayerContext
{
	/// <summary>
	/// Asked whether the level may end now.
	/// </summary>
	public delegate bool EventCanInvokeLevelEnd();

	public static ISceneLayerContext Instance;
}
