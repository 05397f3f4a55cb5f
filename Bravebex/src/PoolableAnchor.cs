/*
 * Anchor that, on Start, spawns the prefab returned by Source() as a pooled child, unless the
 * scene has disabled anchors after the boss died. It despawns that child along with itself.
 */
using UnityEngine;

[AddComponentMenu("")]
public class PoolableAnchor : MonoBehaviour
{
	void Start()
	{
		OnStart();
	}

	// Update is called once per frame
	void Update()
	{
		OnUpdate();
	}

	void OnDeSpawn()
	{
		// The child is despawned only while it is still parented here.
		if(m_Inst != null && m_Inst.transform.parent == transform)
		{
			PoolSpawner.DeSpawn(m_Inst);
			m_Inst = null;
		}
	}

	protected virtual void OnStart()
	{
		if(!SceneManager.Instance.m_DisablingPoolableAnchorAfterBossDead)
		{
			GameObject source = Source();
			if(source != null)
			{
				if(m_Inst == null || m_Inst.transform.parent != transform)
				{
					m_Inst = PoolSpawner.Spawn(source, transform.position, transform.rotation, transform);
				}
			}
		}
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual GameObject Source()
	{
		return null;
	}

	protected GameObject m_Inst;
}
