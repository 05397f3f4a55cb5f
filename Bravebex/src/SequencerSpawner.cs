/*
 * Spawns a timed sequence of pooled objects, measured from when this component starts. Start
 * copies the authored list into a working list and records the start time. Each Update fires every
 * item whose time offset has passed and removes it, so each item fires once. TriggerSpawn picks a
 * base position by the item's mode, adds jitter on each axis, spawns through PoolSpawner, resets
 * any BaseAI on the new object and plays the item's sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequencerSpawner : MonoBehaviour
{
    public enum PositionMode
    {
        eRelativePosition,
        eAbsolutePosition,
        ePrefabPosition,
    }
    [System.Serializable]
    public class Item
    {
        public Poolable target;
        public float time;
        public PositionMode mode;
        public Vector3 position;
        public Vector3 positionRandomness;
        public AudioItem m_SkillSound;
    }

    public List<Item> m_TriggerTargets;
    /// <summary>
    /// Working copy that shrinks as items fire; m_TriggerTargets itself is not changed here.
    /// </summary>
    List<Item> m_Items = new List<Item>();
    float m_StartTime;

    void Start()
    {
        m_StartTime = Time.time;
        m_Items.Clear();
        m_Items.AddRange(m_TriggerTargets);
    }

    void Update()
    {
        var delta = Time.time - m_StartTime;
        // The index moves on only when nothing is removed, because RemoveAt shifts the next item
        // into slot i.
        for (int i = 0; i < m_Items.Count; )
        {
            // The comparison is strict, so an item with time 0 fires on the first Update that
            // comes after the start time.
            if (delta > m_Items[i].time)
            {
                TriggerSpawn(i);
                m_Items.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
    }

    void TriggerSpawn(int i)
    {
        Item item = m_Items[i];
        Vector3 position = Vector3.zero;
        switch(item.mode)
        {
            case PositionMode.eAbsolutePosition:
                position = item.position;
                break;
            case PositionMode.eRelativePosition:
                position = transform.position + item.position;
                break;
            case PositionMode.ePrefabPosition:
                position = item.target.transform.position;
                break;
        }

        // Each axis moves by a uniform amount in [-r, r]; for example, a randomness of 2 on x
        // shifts x by anything from -2 to +2.
        position.x += Random.Range(-1.0f, 1.0f) * item.positionRandomness.x;
        position.y += Random.Range(-1.0f, 1.0f) * item.positionRandomness.y;
        position.z += Random.Range(-1.0f, 1.0f) * item.positionRandomness.z;
        
        var go = PoolSpawner.Spawn(item.target.gameObject, position, Quaternion.identity, null);
        var ai = go.GetComponent<BaseAI>();
        if(ai != null)
        {
            ai.DisableInitialOnGroundRunTime(true);
            ai.InitializePosition();
        }
        if (item.m_SkillSound.clip != null)
        {
            SoundManager.PlayOnce(item.m_SkillSound);
        }
    }
}
