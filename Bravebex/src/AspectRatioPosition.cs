/*
 * Moves the object at Start to a local position interpolated between two positions according to
 * the screen aspect ratio.
 */
using UnityEngine;

public class AspectRatioPosition : MonoBehaviour
{
	public Vector3	m_PositionFrom;
	public Vector3	m_PositionTo;

	public float	m_AspectRatioFrom = 1.77777f;
	public float	m_AspectRatioTo = 1.33333f;
	
	
	void Start()
	{
		float aspectRatio = (float)Screen.width / Screen.height;
		// The factor is 0 at the From ratio and 1 at the To ratio and is not clamped. For example,
		// a ratio of 1.5 gives (1.5-1.778)/(1.333-1.778) ≈ 0.62.
		float lerpFactor = (aspectRatio - m_AspectRatioFrom) / (m_AspectRatioTo - m_AspectRatioFrom);
		
		transform.localPosition = m_PositionFrom * (1f - lerpFactor) + m_PositionTo * lerpFactor;
	}
}
