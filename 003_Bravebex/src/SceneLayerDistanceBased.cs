using UnityEngine;

/// <summary>
/// A layer that spawns one of a check point's candidates under itself once the level distance
/// reaches that check point. Check points are listed in ascending distance. It starts again when
/// the distance goes back.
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

	void Update()
	{
		float distance = SceneLayerContext.Instance.GetGlobalDistance();
		if (distance < m_LastDistance)
		{
			m_Next = 0;
		}
		m_LastDistance = distance;

		while (m_Next < m_DistanceCheckPoints.Length && m_DistanceCheckPoints[m_Next].Distance <= distance)
		{
			Poolable[] candidates = m_DistanceCheckPoints[m_Next++].Candidates;
			if (candidates.Length > 0)
			{
				PoolSpawner.Spawn(candidates[Random.Range(0, candidates.Length)].gameObject, transform);
			}
		}
	}
}
