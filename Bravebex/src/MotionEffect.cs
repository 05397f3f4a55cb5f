/*
 * Keeps the object at its Awake offset from its parent, or from m_RelativeTransform, plus the
 * camera's accumulated MotionCamera.Delta, so it travels with the moving view. While the scene is
 * paused, the position is left alone.
 */
using UnityEngine;

public class MotionEffect : MonoBehaviour
{
    public Transform m_RelativeTransform;

    private Vector3 m_LocalPos;

    void Awake()
    {
        if (m_RelativeTransform == null)
        {
            m_LocalPos = transform.position - transform.parent.position;
        }
        else
        {
            m_LocalPos = transform.position - m_RelativeTransform.position;
        }
    }

    void LateUpdate()
    {
        if (!SceneManager.Instance.Pause)
        {
            if (m_RelativeTransform == null)
            {
                transform.position = transform.parent.position + m_LocalPos + MotionCamera.Delta;
            }
            else
            {
                transform.position = m_RelativeTransform.position + m_LocalPos + MotionCamera.Delta;
            }
        }
    }
}
