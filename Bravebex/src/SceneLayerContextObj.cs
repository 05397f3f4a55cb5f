/*
 * Implements ISceneLayerContext by forwarding each query to the SceneManager singleton, to its
 * current scene level, or to NetManager. Scene layers can then read level and spawn settings
 * without touching those classes; SceneManager.Instance must exist, and level queries need
 * m_SceneLevel set.
 */
using UnityEngine;

public class SceneLayerContextObj : ISceneLayerContext
{
	public float GetGlobalDistance()
	{
		return SceneManager.Instance.m_GlobalDistance;
	}
	public float GetMinBlockWidth()
	{
		return SceneManager.MinBlockWidth;
	}
	public float GetLevelDistanceLength()
	{
		return SceneManager.Instance.m_SceneLevel.DistanceLength;
	}
	public float GetLevelSpeedScale()
	{
		return SceneManager.Instance.m_SceneLevel.m_SpeedScale;
	}
	public int GetLevelSeed()
	{
		return SceneManager.Instance.m_SceneLevel.Seed;
	}
	public int GetSimpleAISpawnCount()
	{
		return SceneManager.Instance.m_SimpleAISpawnCount;
	}
	public int GetSimpleAIDeSpawnCount()
	{
		return SceneManager.Instance.m_SimpleAIDeSpawnCount;
	}
	/// <summary>
	/// Overwrites any callback already set on the current level object; another level object does
	/// not receive it.
	/// </summary>
	public void SetCanInvokeLevelEndCB(SceneLayerContext.EventCanInvokeLevelEnd cb)
	{
		SceneManager.Instance.m_SceneLevel.OnCanInvokeLevelEnd = cb;
	}
	/// <summary>
	/// Passes the port out unchanged from NetManager and returns its server string.
	/// </summary>
	public string GetServerInfo(out int port)
	{
		return NetManager.Instance().GetServerInfo(out port);
	}
}
