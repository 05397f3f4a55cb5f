/*
 * Links this object to nearby living mobs whose type name is on a configured list, draws a chain
 * object to each and heals them on a timer. Start schedules SetConnectCasters, which fills
 * m_ConnectCasters and m_SuoLians side by side; Update does nothing until m_IsInit is set. After
 * that, each frame re-routes every chain from this position to its ally and returns the chains of
 * dead or destroyed allies to the pool. OnDisable releases all chains.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Standalone healer that matches allies by m_TypeName. It links once, 0.5 s after Start, and never
/// retries.
/// </summary>
public class ConnetHealAI : MonoBehaviour 
{
    public float m_ConnectRadius = 3.0f;
    public int m_ConnectCount = 3;
    public float m_HealPeriod = 1.0f;
    public float m_HealthPercent = 0.2f;
    public List<BaseAI> m_CanConnectCasters = null;
    public GameObject m_SuoLianPrefab = null;
    public GameObject m_HealthEffect = null;

    private bool m_IsInit = false;
    private float m_LastHealTime = 0;
    private List<BaseAI> m_ConnectCasters = new List<BaseAI>();
    private List<SuoLianAI> m_SuoLians = new List<SuoLianAI>();

    private void SetConnectCasters ()
    {
        FastBody selfFb = gameObject.GetComponent<FastBody>();
        // Only bodies on the Mobs layer within m_ConnectRadius of this object's FastBody are
        // considered, in the order the query returns them.
        int num = FastPhysics.Instance.OverlapCircleNonAlloc(selfFb.position, m_ConnectRadius,
            Utilities.CachedFastbodies, LayerMask.GetMask("Mobs"));
        int connectCount = 0;
        Vector3 selfPosition = transform.position;
        for (int i = 0; i < num; ++ i)
        {
            FastBody victim = Utilities.CachedFastbodies[i];
            BaseAI victimAI = victim.GetComponent<BaseAI>();
            if (victimAI != null && victimAI.IsAlived() && CanConnect(victimAI))
            {
                Vector3 victimPosition = victimAI.transform.position;

                SuoLianAI suoLian = PoolSpawner.Spawn(m_SuoLianPrefab.gameObject, null).GetComponent<SuoLianAI>();
                suoLian.ResetPath(selfPosition, victimPosition);
                // The chain and the ally are added together, so index i names the same ally in
                // both lists; Update and OnDisable depend on this pairing.
                m_SuoLians.Add(suoLian);
                m_ConnectCasters.Add(victimAI);
                connectCount ++;
                // The scan stops at m_ConnectCount links; with a limit of 3, a fourth match is
                // skipped even if it is closer, because the query order decides.
                if (connectCount == m_ConnectCount) break;
            }
        }
        // This overwrites the inspector limit with the number actually linked, so the later loops
        // stay within the list bounds.
        m_ConnectCount = m_ConnectCasters.Count;
        // It is marked initialized even with zero links, which leaves the healer inert.
        m_IsInit = true;
    }

    private bool CanConnect(BaseAI target)
    {
        // A null list matches nothing, so no ally can link.
        int num = m_CanConnectCasters == null ? 0 : m_CanConnectCasters.Count;
        for (int i = 0; i < num; ++i)
        {
            // Compared against the type names of the listed prefabs, not against the instances
            // themselves.
            if (target.m_TypeName.Equals(m_CanConnectCasters[i].m_TypeName))
            {
                return true;
            }
        }
        return false;
    }

    void Start () 
    {
        Invoke("SetConnectCasters", 0.5f);
    }

    void Update () 
    {
        if (!m_IsInit)
        {
            return;
        }

        Vector3 selfPosition = transform.position;
        for (int i = 0; i < m_ConnectCount; ++i)
        {
            BaseAI connectCaster = m_ConnectCasters[i];
            if (connectCaster != null && connectCaster.IsAlived())
            {
                // If a slot was emptied earlier but the same ally reports alive again, a new chain
                // is spawned for it.
                if (m_SuoLians[i] == null)
                {
                    m_SuoLians[i] = PoolSpawner.Spawn(m_SuoLianPrefab.gameObject, null).GetComponent<SuoLianAI>();
                }
                Vector3 victimPosition = connectCaster.transform.position;
                m_SuoLians[i].ResetPath(selfPosition, victimPosition); 
            }
            else if (m_SuoLians[i] != null)
            {
                // The ally stays in m_ConnectCasters and is never replaced by another mob; only
                // its chain is released.
                PoolSpawner.DeSpawn(m_SuoLians[i].gameObject);
                m_SuoLians[i] = null;
            }
        }

        // Healing runs on the same rule as ConnectHealAI: m_HealthPercent of max life, capped at
        // max, only for allies that are alive and below full.
        if (Time.time - m_LastHealTime >= m_HealPeriod)
        {
            m_LastHealTime = Time.time;
            for (int i = 0; i < m_ConnectCount; ++i)
            {
                BaseAI target = m_ConnectCasters[i];
                if (target!=null && target.IsAlived() && target.m_BattleData.LifeCur < target.m_BattleData.LifeMax)
                {
                    // For example, with m_HealthPercent 0.2 and max life 100, an ally at 90 goes
                    // to 110 and is then clamped to 100.
                    target.m_BattleData.LifeCur += target.m_BattleData.LifeMax * m_HealthPercent;
                    if (target.m_BattleData.LifeCur > target.m_BattleData.LifeMax)
                    {
                        target.m_BattleData.LifeCur = target.m_BattleData.LifeMax;
                    }
                    // The effect is parented to the ally so it follows it, and it is renamed to
                    // the prefab's name.
                    GameObject healEffect = PoolSpawner.Spawn(m_HealthEffect, target.transform.position,
                        Quaternion.identity, target.transform);
                    healEffect.name = m_HealthEffect.name;
                }
            }
        }
    }

    void OnDisable()
    {
        // m_ConnectCasters and m_IsInit are kept, so if the component is enabled again, Update
        // spawns new chains for allies that are still alive.
        for (int i = 0; i < m_SuoLians.Count; ++i)
        {
            if (m_SuoLians[i] != null)
            {
                PoolSpawner.DeSpawn(m_SuoLians[i].gameObject);
                m_SuoLians[i] = null;
            }
        }
    }

    void OnDrawGizmos() 
    {
        if (enabled)
        {
            OnEditorDraw();
        }
    }

    protected void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, m_ConnectRadius);
    }
    
}
