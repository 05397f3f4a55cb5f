using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling layer of scene blocks. It moves left by the level distance covered times
/// m_SpeedFactor and the level's speed scale, and keeps blocks, picked from m_Blocks with the
/// layer's seed, laid end to end over m_Range ahead of its scrolled start; blocks left behind go
/// back to the pool. The layer starts again when the distance goes back (a new level or the end of
/// the prewarm).
/// </summary>
public class SceneLayerRangeBased : MonoBehaviour
{
	public float m_SpeedFactor = 1.0f;
	public float m_Range = 30.0f;
	public SceneBlock[] m_Blocks;

	List<GameObject> m_Placed = new List<GameObject>();
	List<float> m_PlacedEnds = new List<float>();
	float m_StartX;
	float m_FilledTo;
	float m_LastDistance;
	System.Random m_Random;

	void Awake()
	{
		m_StartX = transform.localPosition.x;
	}

	void Update()
	{
		ISceneLayerContext context = SceneLayerContext.Instance;
		float distance = context.GetGlobalDistance();
		if (m_Random == null || distance < m_LastDistance)
		{
			Restart();
		}

		Vector3 pos = transform.localPosition;
		pos.x -= (distance - m_LastDistance) * m_SpeedFactor * context.GetLevelSpeedScale();
		transform.localPosition = pos;
		m_LastDistance = distance;

		float scrolled = m_StartX - pos.x;
		while (m_Placed.Count > 0 && m_PlacedEnds[0] < scrolled)
		{
			PoolSpawner.DeSpawn(m_Placed[0]);
			m_Placed.RemoveAt(0);
			m_PlacedEnds.RemoveAt(0);
		}
		while (m_Blocks != null && m_Blocks.Length > 0 && m_FilledTo < scrolled + m_Range)
		{
			SceneBlock block = m_Blocks[m_Random.Next(m_Blocks.Length)];
			GameObject inst = PoolSpawner.Spawn(block.gameObject, transform);
			inst.transform.localPosition = new Vector3(m_FilledTo, block.transform.localPosition.y, block.transform.localPosition.z);
			m_FilledTo += Utilities.GetSceneBlockWidth(block.gameObject);
			m_Placed.Add(inst);
			m_PlacedEnds.Add(m_FilledTo);
		}
	}

	void Restart()
	{
		foreach (GameObject inst in m_Placed)
		{
			PoolSpawner.DeSpawn(inst);
		}
		m_Placed.Clear();
		m_PlacedEnds.Clear();
		m_FilledTo = 0;
		m_LastDistance = 0;
		Vector3 pos = transform.localPosition;
		pos.x = m_StartX;
		transform.localPosition = pos;
		m_Random = new System.Random(Utilities.GetSceneLayerSeed(GetComponentInParent<SceneLevel>(), gameObject));
	}
}
