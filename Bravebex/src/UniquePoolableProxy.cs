/*
 * Shares one spawned copy of m_Poolable's object among every enabled proxy with the same
 * m_KeyName, counting references in a static table. OnEnable spawns the copy for the first proxy
 * and increments the count for later ones. OnDeSpawn decrements the count and despawns the copy
 * when it reaches zero.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(Poolable))]
public class UniquePoolableProxy : MonoBehaviour {

    class Value
    {
        public GameObject inst;
        public int ref_count;
    }

    static Hashtable m_UniqueTable = new Hashtable();

    public string m_KeyName;
    public Poolable m_Poolable;

    /// <summary>
    /// Pairs each counted OnEnable with one OnDeSpawn, so enabling twice without a despawn in
    /// between counts only once.
    /// </summary>
    bool m_Registered;

	// Use this for initialization
	void OnEnable () {
        if (m_Registered)
            return;
        m_Registered = true;
        Hashtable ht = m_UniqueTable;

        Value v = ht[m_KeyName] as Value;
        // A zero-count entry has already been removed in OnDeSpawn. Calling Add on a key that
        // already exists would throw.
        if (v == null || v.ref_count == 0)
        {
            v = new Value();
            v.inst = PoolSpawner.Spawn(m_Poolable.gameObject, m_Poolable.transform.position, m_Poolable.transform.rotation, null);
            v.ref_count = 1;
            ht.Add(m_KeyName, v);
        }
        else
        {
            v.ref_count++;
        }
	}

    void OnDeSpawn()
    {
        if (!m_Registered)
            return;
        m_Registered = false;
        Hashtable ht = m_UniqueTable;
        Value v = ht[m_KeyName] as Value;
        if (v != null)
        {
            v.ref_count--;
            // With two proxies enabled the count is 2. The first despawn leaves 1, and the second
            // reaches 0 and frees the shared copy.
            if (v.ref_count <= 0)
            {
                ht.Remove(m_KeyName);
                PoolSpawner.DeSpawn(v.inst);
            }
        }
    }
}
