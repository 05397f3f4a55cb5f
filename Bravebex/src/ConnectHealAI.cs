/*
 * Once the scene is playing, links to nearby allowed mobs. Every m_HealPeriod seconds it restores
 * m_HealthPercent of each linked, living, damaged target's maximum life and spawns a heal effect
 * on that target. Healing stops when every chain is gone.
 */
using UnityEngine;

public class ConnectHealAI : ConnectBaseAI 
{
    public GameObject m_HealthEffect = null;
    
    public float m_HealPeriod = 1.0f;
    public float m_HealthPercent = 0.2f;
    
    private float m_LastHealTime = 0;
    
    protected override void Update()
    {
        if (!m_IsInit || m_IsFinished)
        {
            if (!m_IsInit && SceneManager.Instance != null && SceneManager.Instance.IsPlaying())
            { 
                SetConnectCasters(); 
            }
        }
        else
        {
            base.Update();
            // m_LastHealTime starts at 0, so the first heal comes in the first linked frame once
            // Time.time has reached the period.
            if (Time.time - m_LastHealTime >= m_HealPeriod)
            {
                m_LastHealTime = Time.time;
                for (int i = 0; i < m_Count; ++i)
                {
                    BaseAI target = m_ConnectCasters[i];
                    if (target != null && target.IsAlived() && target.m_BattleData.LifeCur < target.m_BattleData.LifeMax)
                    {
                        // E.g. with max 100, percent 0.2 and current life 90, life becomes 90 + 20
                        // = 110, which the check below caps at 100.
                        target.m_BattleData.LifeCur += target.m_BattleData.LifeMax * m_HealthPercent;
                        if (target.m_BattleData.LifeCur > target.m_BattleData.LifeMax)
                        {
                            target.m_BattleData.LifeCur = target.m_BattleData.LifeMax;
                        }
                        GameObject healEffect = PoolSpawner.Spawn(m_HealthEffect, target.transform.position,Quaternion.identity, target.transform);
                        healEffect.name = m_HealthEffect.name;
                    }
                }
            }
        }
    }
}
