/*
 * Each frame, pushes this component's root position and orthographic size to the RootCamera
 * singleton, so animating these two fields drives the camera.
 */
using UnityEngine;

[RequireComponent(typeof(Poolable))]
public class CameraAnimator : MonoBehaviour
{
    public Vector3 m_RootCameraAnimRootPos;
    public float m_RootCameraOrthographicSize = 2.5f;

    void Update()
    {
        RootCamera.Instance().SetRootPosition(m_RootCameraAnimRootPos);
        RootCamera.Instance().SetOrthographicSize(m_RootCameraOrthographicSize);
    }
}
