/// <summary>
/// What a scene layer may ask of the running level; SceneLayerContextObj answers it.
/// </summary>
public interface ISceneLayerContext
{
	float GetGlobalDistance();
	float GetLevelSpeedScale();
	int GetSimpleAISpawnCount();
	int GetSimpleAIDeSpawnCount();
	void SetCanInvokeLevelEndCB(SceneLayerContext.EventCanInvokeLevelEnd cb);
}
