/*
 * Spawns every configured target from the pool at intervals. Each interval is m_TimePeriod plus
 * random jitter. When it elapses, all items spawn in list order, each at a position chosen by its
 * mode plus random spread. A spawned BaseAI is then given a fresh position, and the item's sound
 * plays if it has a clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepeaterSpawner : MonoBehaviour
{
    public enum PositionMode
    {
        eRelativePosition,
        eAbsolutePosition,
        ePrefabPosition
    }

    [System.Serializable]
    public class Item
    {
        public Poolable target;
        public float time;
        public PositionMode mode;
        public Vector3 position;
        public Vector3 positionRandomness;

        public AudioItem sound;
    }

    public float m_TimePeriod = 3.0f;
    public float m_TimeRandomness = 0.5f;

    public bool m_TriggerOnceAtStart;
    public List<Item> m_TriggerTargets;

    float m_LastTime;
    float m_CurrentTimePeriod;

    void Start()
    {
        if(m_TriggerOnceAtStart)
        {
            // A time far in the past makes the first Update's elapsed time exceed the period, so
            // the targets spawn on the first frame.
            m_LastTime = -1000.0f;
        }
        else
        {
		    m_LastTime = Time.time;
        }
		NextRandomPeriod();
    }

    void Update()
    {
		// If m_TimeRandomness is at least m_TimePeriod, the period can reach zero or below, and
		// spawning then happens on every frame.
		if(Time.time - m_LastTime > m_CurrentTimePeriod)
		{
            for (int i = 0; i < m_TriggerTargets.Count; ++i)
			{
				TriggerSpawn(i);
			}

			NextRandomPeriod();
			m_LastTime = Time.time;
        }   
    }

	void TriggerSpawn(int i)
	{
		Item item = m_TriggerTargets[i];
        Vector3 pos = Vector3.zero;
		switch(item.mode)
		{
			case PositionMode.eAbsolutePosition:
                pos = item.position;
				break;
            case PositionMode.eRelativePosition:
                pos = this.transform.position + item.position;
				break;
			case PositionMode.ePrefabPosition:
                pos = item.target.transform.position;
				break;
			default:
				break;
		}
        // Each axis moves uniformly within plus or minus its randomness, so a randomness x of 2
        // places x anywhere from 2 below to 2 above the base.
        pos.x += Random.Range(-1f,1f) * item.positionRandomness.x;
        pos.y += Random.Range(-1f,1f) * item.positionRandomness.y;
        pos.z += Random.Range(-1f,1f) * item.positionRandomness.z;

		GameObject obj = PoolSpawner.Spawn(item.target.gameObject,pos,Quaternion.identity,null);

        BaseAI ai = obj.GetComponent<BaseAI>();
        if (ai != null)
        {
            ai.DisableInitialOnGroundRunTime(true);
            ai.InitializePosition();
        }

		if(item.sound.clip != null)
		{
            SoundManager.PlayOnce(item.sound);
		}
	}

	void NextRandomPeriod()
	{
		// With a period of 3 and a randomness of 0.5, the next interval falls between 2.5 and 3.5
		// seconds.
		m_CurrentTimePeriod = m_TimePeriod + Random.Range(-1f,1f) * m_TimeRandomness;
	}
}
