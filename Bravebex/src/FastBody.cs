/*
 * Turns a GameObject into a body for the FastPhysics simulation. Enabling it registers it with
 * FastPhysics.Instance under its layer and clears its velocity; disabling it unregisters it.
 * FastPhysics then moves it each frame through position and velocity, and tests it through bounds.
 */
using UnityEngine;

public class FastBody : MonoBehaviour {

    public float gravityScale = 1f;

    [HideInInspector]
    public Vector2 velocity = new Vector2();

    public Bounds localbounds = new Bounds();

    public bool isKinematic = false;

    public Vector2 position
    {
        get
        {
            return cacheTransform.position;
        }
        set
        {
            cacheTransform.position = new Vector3(value.x, value.y, cacheTransform.position.z);
        }
    }

    public bool Kinematic
    {
        get
        {
            return isKinematic;
        }
        set
        {
            isKinematic = value;
            // Switching to kinematic drops any velocity, so the body stays still until velocity is
            // set again.
            if (value) velocity = Vector2.zero;
        }
    }

    public Bounds bounds
    {
        get
        {
            Vector3 ls = transform.localScale;
            // Center and size both pass through Utilities.Mul with the local scale and are placed
            // at the world position. The transform's rotation is not used.
            return new Bounds(transform.position + Utilities.Mul(localbounds.center, ls),
                Utilities.Mul(localbounds.size, ls));
        }
    }

    Transform cacheTransform;

    void Awake()
    {
        cacheTransform = transform;
    }

    void OnEnable()
    {
        // FastPhysics.Instance must already exist here; FastPhysics sets it in its own Awake.
        FastPhysics.Instance.AddBody(this);
        velocity = Vector2.zero;
    }

    void OnDisable()
    {
        FastPhysics.Instance.RemoveBody(this);
    }

    void OnDrawGizmos()
    {
        if (enabled)
        {
            Gizmos.color = Color.green;
            Bounds b = bounds;
            Gizmos.DrawWireCube(b.center, b.size);
        }
    }
}
