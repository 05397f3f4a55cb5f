/*
 * Anchor whose pooled source is the assigned BaseAI's object. Once the base class has produced an
 * instance, it can override that instance's fly mode and height limits. It then positions the
 * instance and can also set the connect count of a ConnectBaseAI on it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BaseAIAnchor : PoolableAnchor
{
    public BaseAI m_BaseAI;
    public bool m_OverrideFly;
    public BaseAI.FlyMode m_FlyMode;
    public float m_FlyingHeight = 1;
    public float m_FlyingHeightMin = 0.8f;
    public float m_FlyingHeightMax = 1.5f;
    public bool m_OverrideConnectCount;
    public int m_ConnectCount = 3;

    protected override void OnStart()
    {
        base.OnStart();

        if(m_Inst!=null)
        {
            BaseAI baseAI = m_Inst.GetComponent<BaseAI>();
            if(m_OverrideFly)
            {
                baseAI.m_FlyMode = m_FlyMode;
                baseAI.m_FlyingHeight = m_FlyingHeight;
                baseAI.m_FlyingHeightMin = m_FlyingHeightMin;
                baseAI.m_FlyingHeightMax = m_FlyingHeightMax;
            }
            // Runs after the fly overrides are written, so positioning sees the anchor's values
            // rather than the prefab's.
            baseAI.InitializePosition();

            if(m_OverrideConnectCount)
            {
                ConnectBaseAI conn = m_Inst.GetComponent<ConnectBaseAI>();
                // Instances without a ConnectBaseAI skip the connect-count override.
                if(conn!=null)
                {
                     conn.m_ConnectCount = m_ConnectCount;
                }
            }
        }
    }

    protected override GameObject Source()
    {
        // Null when no BaseAI is assigned.
        return m_BaseAI!=null ? m_BaseAI.gameObject : null;
    }
}
