/*
 * Keeps the object on the ground each frame, and optionally scrolls its x with the ground layer.
 * The height comes from a downward raycast from y 10 against m_CollisionLayer, or from the road
 * height when no layer is set or nothing is hit.
 */
using UnityEngine;

public class GroundEffect : MonoBehaviour
{
    public LayerMask m_CollisionLayer;
    public bool m_MoveWithGround = true;

    void Update()
    {
        Vector3 pos = transform.position;
        float height = SceneManager.Instance.m_SceneLevel.RoadHeight;

        if (m_CollisionLayer.value != 0)
        {
            FastPhysics.RaycastHit hit = FastPhysics.Instance.Raycast(new Vector2(pos.x, 10), -Vector2.up, 10, m_CollisionLayer);

            if (hit)
            {
                // The ray starts at y 10, so a hit 7 units down puts the ground at y 3.
                height = 10 - hit.distance;
            }
        }

        pos.y = height;

        if (m_MoveWithGround)
        {
            pos.x -= Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed());
        }

        transform.position = pos;
    }
}
