using UnityEngine;

/// <summary>
/// A layer that fights the level in waves: it spawns m_Waves one after another under itself, the
/// next once every simple AI spawned so far has gone, and lets the level end only after the last
/// wave has passed.
/// </summary>
public class SceneLayerWaveBased : MonoBehaviour
{
	public Poolable[] m_Waves;
	public int m_TotalWave;
	public int m_WavePassCount;

	int m_SpawnCountAtWave;

	void Start()
	{
		m_TotalWave = m_Waves.Length;
		m_WavePassCount = 0;
		SceneLayerContext.Instance.SetCanInvokeLevelEndCB(CanInvokeLevelEnd);
		SpawnWave();
	}

	void Update()
	{
		ISceneLayerContext context = SceneLayerContext.Instance;
		int spawned = context.GetSimpleAISpawnCount();
		// A wave has passed once its mobs have come and every spawned mob has gone.
		if (m_WavePassCount < m_TotalWave && spawned > m_SpawnCountAtWave && context.GetSimpleAIDeSpawnCount() >= spawned)
		{
			m_WavePassCount++;
			SpawnWave();
		}
	}

	void SpawnWave()
	{
		m_SpawnCountAtWave = SceneLayerContext.Instance.GetSimpleAISpawnCount();
		if (m_WavePassCount < m_TotalWave)
		{
			PoolSpawner.Spawn(m_Waves[m_WavePassCount].gameObject, transform);
		}
	}

	bool CanInvokeLevelEnd()
	{
		return m_WavePassCount >= m_TotalWave;
	}
}
