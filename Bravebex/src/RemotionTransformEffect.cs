/*
 * Pins the object at m_OffsetPos from m_RelativeTransform, or from its parent when none is set, in
 * edit mode too; Awake applies this immediately.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RemotionTransformEffect : MonoBehaviour
{
    public Transform  m_RelativeTransform;
    public Vector3  m_OffsetPos;

    void Awake()
    {
        LateUpdate();
    }

    void LateUpdate()
    {
        if (m_RelativeTransform == null)
        {
            transform.position = transform.parent.position + m_OffsetPos;
        }
        else
        {
            transform.position = m_RelativeTransform.position + m_OffsetPos;
        }
    }
}
