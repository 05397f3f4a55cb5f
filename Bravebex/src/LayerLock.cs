/*
 * Each frame, in edit mode too, calls Utilities.SetLayerAll with m_Layer whenever the object's own
 * layer differs from it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayerLock : MonoBehaviour
{
    public int m_Layer;
    public bool m_IncludeChildren = true;

    void Update()
    {
        if (gameObject.layer != m_Layer)
        {
            Utilities.SetLayerAll(gameObject, m_Layer);
        }
    }
}
