/*
 * Runs a small 2D simulation of FastBody objects and answers overlap and ray queries against them,
 * with a flat floor at the current scene level's RoadHeight. Awake builds one body list for each
 * layer in collisionMask. AddBody and RemoveBody, called as bodies enable and disable, put each
 * body into the list that matches its layer. Update steps each stored body in turn. The query
 * methods walk the lists whose layer passes the caller's mask and test each body's box through
 * OverlapBody or RaycastBody.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastPhysics : MonoBehaviour {

    /// <summary>
    /// A negative distance means nothing was hit, and the bool conversion lets callers write if
    /// (hit). If only the floor was hit, body stays null.
    /// </summary>
    public struct RaycastHit
    {
        public FastBody body;
        public float distance;
        public Vector2 point;

        public static implicit operator bool(RaycastHit hit)
        {
            return hit.distance >= 0f;
        }
    }

    public class LayerBodyList {
        public int layer;
        public List<FastBody> m_ActiveBodies = new List<FastBody>();
    }

    /// <summary>
    /// Assigned in Awake. FastBody.OnEnable goes through this field, so this component has to wake
    /// before any body enables.
    /// </summary>
    public static FastPhysics Instance;

    /// <summary>
    /// Horizontal deceleration, in units per second squared, applied while a non-kinematic body
    /// rests on the floor.
    /// </summary>
    public float groundFriction = 0f;
    public LayerMask collisionMask;

    /// <summary>
    /// Holds lists only for layers in collisionMask, in ascending layer order; queries visit bodies
    /// in this order.
    /// </summary>
    List<LayerBodyList> m_LayerBodyList;

    public Vector2 gravity
    {
        get { return Physics2D.gravity; }
    }

    void Awake()
    {
        m_LayerBodyList = new List<LayerBodyList>();
        // Covers all 32 Unity layers and keeps those whose bit is set in collisionMask.
        for (int i = 0; i < 32; ++i)
        {
            if (Utilities.LayerTest(i, collisionMask.value))
            {
                LayerBodyList layerBodyList = new LayerBodyList();
                layerBodyList.layer = i;
                m_LayerBodyList.Add(layerBodyList);
            }
        }

        Instance = this;
    }

    void Update()
    {
        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
            {
                UpdateBody(layerList.m_ActiveBodies[i]);
            }
        }
    }

    void UpdateBody(FastBody body)
    {
        if (!body.gameObject.activeInHierarchy) return;

        // Splits the frame into steps of at most 0.02 seconds. For example, a deltaTime of 0.05
        // gives steps of 0.02, 0.02 and 0.01. A deltaTime of 0 still runs one step with dt 0.
        float remain = Time.deltaTime;
        do
        {
            float dt = remain;
            if (remain > 0.02f) dt = 0.02f;
            remain -= dt;

            if (!body.isKinematic)
            {
                // Velocity is updated before position, so the move uses the new velocity.
                body.velocity += Physics2D.gravity * dt * body.gravityScale;
                body.position += body.velocity * dt;

                {
                    // Floor contact: if the bottom of the box is at or below RoadHeight, the body
                    // is lifted by the gap so that it rests on the floor, and its vertical speed
                    // is cleared.
                    float distToFloor = SceneManager.Instance.m_SceneLevel.RoadHeight - body.bounds.min.y;
                    if (distToFloor >= 0f)
                    {
                        body.position += new Vector2(0f, distToFloor);
                        body.velocity.y = 0f;

                        // Friction removes groundFriction times dt but never more than the current
                        // speed, so it cannot reverse the direction of motion. For example, vx 5
                        // with friction 10 and dt 0.02 becomes 4.8. Speeds of 0.1 or less snap to
                        // zero.
                        if (Mathf.Abs(body.velocity.x) > 0.1f)
                        {
                            float friction = Mathf.Min(Mathf.Abs(body.velocity.x), groundFriction * dt);
                            body.velocity.x -= Mathf.Sign(body.velocity.x) * friction;
                        }
                        else
                        {
                            body.velocity.x = 0f;
                        }
                    }
                }
            }
            else
            {
                // Kinematic bodies move by velocity alone, with no gravity and no floor contact.
                body.position += body.velocity * dt;
            }
        } while (remain > 0f);
    }

    /// <summary>
    /// Box-against-box test in x and y. The body's bounds are rebuilt with zero z, so the body's
    /// depth never affects the result. A body with zero local extents never overlaps anything.
    /// </summary>
    public bool OverlapBody(FastBody body, Vector2 min, Vector2 max) {
        if (body.localbounds.extents == Vector3.zero) return false;
        Bounds b = body.bounds;
        Vector2 bCenter = b.center;
        Vector2 bSize = b.size;
        return new Bounds(bCenter, bSize).Intersects(new Bounds((min + max) * 0.5f, max - min));
    }

    /// <summary>
    /// Clamps the circle center into the box to find the nearest point on the box, then compares
    /// squared distances. The test is strict, so a circle that only touches the box is not counted.
    /// A center inside the box hits for any positive radius.
    /// </summary>
    public bool OverlapBody(FastBody body, Vector2 center, float radius)
    {
        if (body.localbounds.extents == Vector3.zero) return false;
        Bounds b = body.bounds;
        Vector2 p0 = b.max;
        Vector2 p1 = b.min;
        Vector2 p = center;
        if (p.x > p0.x) p.x = p0.x;
        if (p.x < p1.x) p.x = p1.x;
        if (p.y > p0.y) p.y = p0.y;
        if (p.y < p1.y) p.y = p1.y;

        Vector2 delta = p - center;

        return Vector2.Dot(delta, delta) < radius * radius;
    }

    /// <summary>
    /// Returns the distance along dir from start to the body's box, 0 if start is already inside,
    /// or -1 for a miss or for a hit beyond distance. A body with zero local extents always returns
    /// -1.
    /// </summary>
    public float RaycastBody(FastBody body, Vector2 start, Vector2 dir, float distance)
    {
        if (body.localbounds.extents == Vector3.zero) return -1f;
        Bounds b = body.bounds;

        // Vertical and horizontal rays are solved directly, and a start on a box edge counts as
        // inside. For example, with a box spanning y 0 to 2, a start at y -1 going up returns 1.
        if (dir.x == 0f)
        {
            Vector2 p0 = b.min;
            Vector2 p1 = b.max;

            if (start.x < p0.x || start.x > p1.x) return -1;
            else if (dir.y > 0f)
            {
                if (start.y > p1.y) return -1;
                else if (start.y > p0.y) return 0f;
                else
                {
                    float d = (p0.y - start.y);
                    return d <= distance ? d : -1f;
                }
            }
            else if (dir.y < 0f)
            {
                if (start.y < p0.y) return -1;
                else if (start.y < p1.y) return 0f;
                else
                {
                    float d = (start.y - p1.y);
                    return d <= distance ? d : -1f;
                }
            }
            else
            {
                // A zero dir hits nothing.
                return -1f;
            }
        }
        else if (dir.y == 0f)
        {
            Vector2 p0 = b.min;
            Vector2 p1 = b.max;

            if (start.y < p0.y || start.y > p1.y) return -1;
            else if (dir.x > 0f)
            {
                if (start.x > p1.x) return -1;
                else if (start.x > p0.x) return 0f;
                else
                {
                    float d = (p0.x - start.x);
                    return d <= distance ? d : -1f;
                }
            }
            else if (dir.x < 0f)
            {
                if (start.x < p0.x) return -1;
                else if (start.x < p1.x) return 0f;
                else
                {
                    float d = (start.x - p1.x);
                    return d <= distance ? d : -1f;
                }
            }
            else
            {
                return -1f;
            }
        }
        else
        {
            // Diagonal rays use Bounds.IntersectRay on a box flattened to z 0. Ray normalizes dir,
            // so dist is measured in world units.
            Vector2 bCenter = b.center;
            Vector2 bSize = b.size;
            Bounds box = new Bounds(bCenter, bSize);
            {
                float dist = 0f;
                return box.IntersectRay(new Ray(start, dir), out dist) && dist <= distance ? dist :
                    (-1f);
            }
        }
    }

    /// <summary>
    /// Writes overlapping bodies into fastBodies in layer-list order and returns how many were
    /// written. It stops once the array is full, so any further overlaps are dropped, and a
    /// zero-length array gives 0.
    /// </summary>
    public int OverlapAreaNonAlloc(Vector2 min, Vector2 max, FastBody[] fastBodies, int mask)
    {
        int n = 0;
        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            if (Utilities.LayerTest(layerList.layer, mask))
            {
                for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
                {
                    if (n < fastBodies.Length)
                    {
                        FastBody body = layerList.m_ActiveBodies[i];
                        if (OverlapBody(body, min, max))
                        {
                            fastBodies[n++] = body;
                        }
                    }
                    else
                    {
                        return n;
                    }
                }
            }
        }

        return n;
    }

    /// <summary>
    /// Returns the first overlapping body in layer-list order, which is not necessarily the
    /// nearest, or null if none overlaps.
    /// </summary>
    public FastBody OverlapArea(Vector2 min, Vector2 max, int mask)
    {
        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            if (Utilities.LayerTest(layerList.layer, mask))
            {
                for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
                {
                    FastBody body = layerList.m_ActiveBodies[i];
                    if (OverlapBody(body, min, max))
                    {
                        return body;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same filling and early-stop rules as OverlapAreaNonAlloc, using the circle test.
    /// </summary>
    public int OverlapCircleNonAlloc(Vector2 center, float radius, FastBody[] fastBodies, int mask)
    {
        int n = 0;
        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            if (Utilities.LayerTest(layerList.layer, mask))
            {
                for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
                {
                    if (n >= fastBodies.Length)
                    {
                        return n;
                    }
                    FastBody body = layerList.m_ActiveBodies[i];
                    if (OverlapBody(body, center, radius))
                    {
                        fastBodies[n++] = body;
                    }
                }
            }
        }

        return n;
    }

    public FastBody OverlapCircle(Vector2 center, float radius, int mask)
    {
        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            if (Utilities.LayerTest(layerList.layer, mask))
            {
                for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
                {
                    FastBody body = layerList.m_ActiveBodies[i];
                    if (OverlapBody(body, center, radius))
                    {
                        return body;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Keeps the smallest non-negative body distance and then checks the floor line. A closer floor
    /// hit updates only distance and point.
    /// </summary>
    public RaycastHit Raycast(Vector2 start, Vector2 dir, float distance, int mask)
    {
        RaycastHit nearestHit = new RaycastHit();
        float nearestDistance = float.MaxValue;
        nearestHit.distance = -1f;

        for (int layerId = 0; layerId < m_LayerBodyList.Count; ++layerId)
        {
            LayerBodyList layerList = m_LayerBodyList[layerId];
            if (Utilities.LayerTest(layerList.layer, mask))
            {
                for (int i = 0; i < layerList.m_ActiveBodies.Count; ++i)
                {
                    FastBody body = layerList.m_ActiveBodies[i];
                    float dist = RaycastBody(body, start, dir, distance);

                    if (dist >= 0f)
                    {
                        if (dist < nearestDistance)
                        {
                            nearestDistance = dist;
                            nearestHit.distance = dist;
                            nearestHit.body = body;
                            nearestHit.point = start + dir * nearestHit.distance;
                        }
                    }
                }
            }
        }

        float heightOfFloor = SceneManager.Instance.m_SceneLevel.RoadHeight;
        // dot is the vertical part of dir. The floor is tested only when the ray heads toward it,
        // and the 0.0001 margin skips near-horizontal rays. For example, a start at y 3, a floor
        // at 1 and dir (0,-1) give dist = (1-3)/-1 = 2.
        float dot = Vector2.Dot(dir, Vector2.up);
        if ((start.y > heightOfFloor && dot < -0.0001f) || (start.y < heightOfFloor && dot  > 0.0001f))
        {
            float dist = (heightOfFloor - start.y) / dot;
            if (dist <= distance && dist < nearestDistance)
            {
                nearestDistance = dist;
                nearestHit.distance = dist;
                nearestHit.point = start + dir * nearestHit.distance;
            }
        }

        return nearestHit;
    }

    /// <summary>
    /// Uses the body's layer at the time of the call. A layer outside collisionMask stores nothing,
    /// so that body is never simulated or found by queries. Adding the same body twice stores it
    /// twice.
    /// </summary>
    public void AddBody(FastBody body)
    {
        for (int i = 0; i < m_LayerBodyList.Count; ++i)
        {
            LayerBodyList layerList = m_LayerBodyList[i];
            if (layerList.layer == body.gameObject.layer)
            {
                layerList.m_ActiveBodies.Add(body);
                break;
            }
        }
    }

    /// <summary>
    /// List.Remove drops only the first matching entry from the list of the body's current layer.
    /// </summary>
    public void RemoveBody(FastBody body)
    {
        for (int i = 0; i < m_LayerBodyList.Count; ++i)
        {
            LayerBodyList layerList = m_LayerBodyList[i];
            if (layerList.layer == body.gameObject.layer)
            {
                layerList.m_ActiveBodies.Remove(body);
                break;
            }
        }
    }
}
