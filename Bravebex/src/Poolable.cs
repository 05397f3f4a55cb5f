using UnityEngine;

/// <summary>
/// Marks an object that PoolSpawner hands out. DeSpawn gives it back; with m_AutoDestroy set it
/// gives itself back m_AutoDestroyTime seconds after it started.
/// </summary>
public class Poolable : MonoBehaviour
{
    /// <summary>
    /// PoolSpawner.ClearCache drops the reserves of one priority, e.g. the enemies of a level.
    /// </summary>
    public enum Priority
    {
        Normal,
        Enemy
    }

    public Priority m_Priority = Priority.Normal;
    public bool m_AutoDestroy = false;
    public float m_AutoDestroyTime = 1.0f;

    float m_StartTime;

    void Start()
    {
        m_StartTime = Time.time;
    }

    void Update()
    {
        if (m_AutoDestroy && Time.time - m_StartTime >= m_AutoDestroyTime)
        {
            DeSpawn();
        }
    }

    public void DeSpawn()
    {
        PoolSpawner.DeSpawn(gameObject);
    }
}
