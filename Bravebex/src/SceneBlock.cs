using UnityEngine;

/// <summary>
/// One piece of scenery that a scene layer lays end to end with others; it is never narrower
/// than m_MinWidth.
/// </summary>
public class SceneBlock : MonoBehaviour
{
	public float m_MinWidth;
}
