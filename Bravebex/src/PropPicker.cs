/*
 * Pickup component. Each unpaused frame it devours props inside m_DevourRadius, attracts props
 * inside the magnet's attract radius, and then lets SimpleCoinManager test its batched coins
 * against the same circles. MagnetData holds the attraction speed settings, and a buff's magnet
 * overrides the default.
 */
using System;
using UnityEngine;

[Serializable]
public class MagnetData
{
    public AnimationCurve SpeedCurve;
    public float AttractRadius = 3f;
    public float InitialSpeed = 10f;
    public float SpeedScale = 1f;
}

public class PropPicker : MonoBehaviour
{
	public LayerMask m_PickLayer;
    public MagnetData m_MagnetData;

    public float m_DevourRadius = 0.8f;
    public Vector3 m_CenterOffset = Vector3.zero;

	private BuffPool m_BuffPool;

	void Awake()
	{
		m_BuffPool = GetComponent<BuffPool>();
	}

	// Update is called once per frame
	void Update ()
	{
		if(SceneManager.Instance.Pause)
		{
			return;
		}

		// Devour runs first. Both queries fill the shared Utilities.CachedFastbodies buffer, so
		// each result set must be consumed before the next query.
		int num = FastPhysics.Instance.OverlapCircleNonAlloc(GetCenter(), m_DevourRadius, Utilities.CachedFastbodies, m_PickLayer);
		for(int i = 0; i < num; i++)
		{
			FastBody fb = Utilities.CachedFastbodies[i];
            BaseProp prop = fb.GetComponent<BaseProp>();
			if(prop != null )
			{
				prop.OnDevoured(this);
			}
		}

		num = FastPhysics.Instance.OverlapCircleNonAlloc(GetCenter(), GetMagnetData().AttractRadius, Utilities.CachedFastbodies, m_PickLayer);
		for(int i = 0; i < num; i++)
		{
			FastBody fb = Utilities.CachedFastbodies[i];
            BaseProp prop = fb.GetComponent<BaseProp>();
            if (prop != null && prop.m_CanBeAttracted)
			{
				prop.OnAttract(this);
			}
		}

        SimpleCoinManager.Instance.PropPickerTest(this);
	}

	void OnDrawGizmos()
	{
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(GetCenter(), m_DevourRadius);

        Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(GetCenter(), GetMagnetData().AttractRadius);
	}

	public MagnetData GetMagnetData()
	{
        // A magnet from the active buff, if there is one, replaces m_MagnetData, which changes
        // both the attract radius and the pull speed.
        return (m_BuffPool != null && m_BuffPool.Buff != null && m_BuffPool.Buff.Magnet != null) ? m_BuffPool.Buff.Magnet : m_MagnetData;
	}

    public Vector3 GetCenter()
    {
        return transform.position + m_CenterOffset;
    }
}
