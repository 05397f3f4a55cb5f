/*
 * Holds one DynamicTextAsset for the inspector and adds no behaviour.
 */
using UnityEngine;

public class LocalNotifications : MonoBehaviour
{
    public DynamicTextAsset m_TextData;
}
