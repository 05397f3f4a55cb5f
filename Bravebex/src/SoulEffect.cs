/*
 * Flies a pooled effect from a random launch velocity toward the player and despawns it on
 * arrival. ApplyPhysics picks the launch velocity. Each frame the pull toward the player grows
 * with the time since Start, so the path bends in faster and faster.
 */
using UnityEngine;

[RequireComponent(typeof(Poolable))]
public class SoulEffect : MonoBehaviour {

    public Vector2 m_InitialSpeedMin = new Vector2(10f, -1f);
    public Vector2 m_InitialSpeedMax = new Vector2(12f, 5f);

    public float m_AttrackForce = 1f;
    public float m_ThresholdDistance = 0.5f;

    Vector2 m_Vel;
    Vector2 m_LastPos;
    float m_StartTime;

	// Use this for initialization
	void Start () {
        m_StartTime = Time.time;
        m_LastPos = transform.position;
	}

	// Update is called once per frame
	void Update () {
        Vector2 center = CharacterController2D.Instance.transform.position;
        Vector2 p = transform.position;

        Vector2 delta = center - p;
        Vector2 lastDelta = p - m_LastPos;
        float distance = delta.magnitude;

        float t = Time.time - m_StartTime;
        m_LastPos = p;

        // Despawns once the effect is within m_ThresholdDistance, or after the first second if a
        // single frame moved it more than 1.5 thresholds.
        if (distance < m_ThresholdDistance || (t > 1f && lastDelta.magnitude > 1.5f * m_ThresholdDistance))
        {
            PoolSpawner.DeSpawn(gameObject);
        }
        else
        {
            // The pull is the unit direction times m_AttrackForce times the elapsed seconds, with
            // distance floored at 0.1. For example, a force of 1 at t 2 adds 2 units per second
            // toward the player. m_Vel itself never changes.
            Vector2 attrackAcc = delta / Mathf.Max(distance, 0.1f) * m_AttrackForce * t;
            p += (m_Vel + attrackAcc) * Time.deltaTime;

            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }
	}

    public void ApplyPhysics()
    {
        Vector2 vel = new Vector2(Random.Range(m_InitialSpeedMin.x, m_InitialSpeedMax.x),
            Random.Range(m_InitialSpeedMin.y, m_InitialSpeedMax.y));

        m_Vel = vel;
    }
}
