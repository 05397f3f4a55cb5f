using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer that spawns one of a check point's candidates under itself once the level distance
/// reaches that check point. Check points are listed in ascending distance. It starts again when
/// the distance goes back, giving back to the pool what it spawned.
/// </summary>
public class SceneLayerDistanceBased : MonoBehaviour
{
	[System.Serializable]
	public class DistanceCheckPoint
	{
		public float Distance;
		public Poolable[] Candidates;
	}

	public DistanceCheckPoint[] m_DistanceCheckPoints;

	int m_Next;
	float m_LastDistance;
	List<GameObject> m_Spawned = new List<GameObject>();

	void Update()
	{
		float distance = SceneLayerContext.Instance.GetGlobalDistance();
		if (distance < m_LastDistance)
		{
			m_Next = 0;
			foreach (GameObject inst in m_Spawned)
			{
				PoolSpawner.DeSpawn(inst);
			}
			m_Spawned.Clear();
		}
		m_LastDistance = distance;

		while (m_Next < m_DistanceCheckPoints.Length && m_DistanceCheckPoints[m_Next].Distance <= distance)
		{
			Poolable[] candidates = m_DistanceCheckPoints[m_Next++].Candidates;
			if (candidates.Length > 0)
			{
				m_Spawned.Add(PoolSpawner.Spawn(candidates[Random.Range(0, candidates.Length)].gameObject, transform));
			}
		}
	}
}
