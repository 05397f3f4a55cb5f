/*
 * Base component for timed buffs. It records its start time and despawns itself through
 * PoolSpawner once the duration has passed, unless it is infinite. On despawn it fires its
 * callback and tells the owning BuffPool, so the pool drops it. Subclasses hook OnStart and
 * OnUpdate, and OnUpdate still runs on the frame the despawn is requested.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(Poolable))]
public class BaseBuff : MonoBehaviour
{
    public delegate void EventOnBuffDeSpawn();
    
    public float m_DurationTime = 1.0f;
    public bool m_IsInfinite;
    public string m_Description = string.Empty;
    public string m_SpriteName = string.Empty;
    public string m_ShowBuffText = string.Empty;

    [HideInInspector]
    public BuffPool m_BuffPool;
    [HideInInspector]
    public string m_SourceID;
    public EventOnBuffDeSpawn m_OnBuffDeSpawn;
    protected float m_StartTime;

    void Start()
    {
        m_StartTime = Time.time;

        OnStart();
    }
	
    void Update () 
    {
        // While the scene is paused, neither the expiry check nor OnUpdate runs.
        if (!SceneManager.Instance.Pause)
        {
            // Strict comparison: with duration 1 and start time 10, expiry fires on the first
            // frame after time 11.
            if (!m_IsInfinite && (Time.time-m_StartTime)>m_DurationTime)
            {
                PoolSpawner.DeSpawn(gameObject);
            }

            OnUpdate();
        }
	}

    void OnDeSpawn()
    {
        if (m_OnBuffDeSpawn != null)
        {
            m_OnBuffDeSpawn();
        }

        // m_BuffPool must be set before despawn; BuffPool.NewBuff assigns it.
        m_BuffPool.NotifyBuffDeSpawn(this);
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    public virtual float GetRemainedTime()
    {
        if (m_IsInfinite)
        {
            return float.MaxValue;
        }
        else
        {
            // Clamped at zero: duration 5 with 7 seconds elapsed gives 0, not -2.
            return Mathf.Max(0, m_DurationTime - (Time.time-m_StartTime));
        }
    }

    public virtual string GetDesc()
    {
        return m_Description;
    }
}
