/*
 * Buff carrying MagnetData for BuffPool; outside play mode it draws the attract radius as a blue
 * wire sphere.
 */
using UnityEngine;

public class MagnetBuff : BaseBuff
{
    public MagnetData m_MagnetData;
   
    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, m_MagnetData.AttractRadius);
        }
    }
}
