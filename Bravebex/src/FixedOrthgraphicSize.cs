/*
 * Scales the camera's orthographic size at Start by 1.777 divided by the screen aspect. A 4:3
 * screen (1.333) gets about 1.33 × 2.5 ≈ 3.33.
 */
using UnityEngine;

public class FixedOrthgraphicSize : MonoBehaviour
{
    public float m_DefaultOrthographicSize = 2.5f;

    void Start()
    {
        float stdRatio = 1.777f;
        float selfRatio = (float)Screen.width / (float)Screen.height;
        float ratio = stdRatio / selfRatio;

        camera.orthographicSize = m_DefaultOrthographicSize * ratio;
    }
}
