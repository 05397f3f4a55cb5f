/*
 * Deactivates the object at Awake when the quality level is the lowest, 0.
 */
using UnityEngine;

public class OnlyOnBestQuality : MonoBehaviour {

    void Awake()
    {
        gameObject.SetActive(QualitySettings.GetQualityLevel() > 0);
    }
}
