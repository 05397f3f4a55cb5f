/*
 * Shield that despawns itself after absorbing absorbCount hits, counting down from its data at
 * start. Its description shows how many hits remain.
 */
using UnityEngine;

public class ShieldBuff : BaseBuff 
{
    public ShieldBuffData m_ShieldBuffData;

    int m_RemainedCount;

    protected override void OnStart()
    {
        m_RemainedCount = m_ShieldBuffData.absorbCount;

        base.OnStart();
    }

    public void Absorb()
    {
        // A count of 0 or less at start despawns the shield on the first absorb.
        if (--m_RemainedCount <= 0)
        {
            PoolSpawner.DeSpawn(gameObject);
        }
    }

    public override string GetDesc()
    {
        return m_Description + " "+m_RemainedCount.ToString();
    }
}
