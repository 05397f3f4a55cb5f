/*
 * Sweep attack launched with a random initial velocity and then pulled ever harder toward the
 * player. It despawns when close to the player after its first second, or once m_MaxDuration
 * passes. When it heads left while already left of m_StopPushPosition, it calls OnEnd and stops
 * running the sweep update, but it keeps moving.
 */
using UnityEngine;

public class WaveAttack : SweepAttack
{
    public float m_AttrackForce = 1.0f;
    public Vector2 m_InitialSpeedMin = new Vector2(10, -1);
    public Vector2 m_InitialSpeedMax = new Vector2(12, 5);
    public float m_ThresholdDistance = 0.5f;
    public float m_StopPushPosition = 8.5f;
    public float m_BreakWindowTime = 1.0f;
    public float m_MaxDuration = 3.0f;

    Vector2 m_Vel;
    bool m_IsStopPushing;
    PSController m_PS = new PSController();

    protected override void OnStart()
    {
        // Each axis is drawn independently, between 10 and 12 on x and between -1 and 5 on y by
        // default.
        Vector2 vel = new Vector2(Random.Range(m_InitialSpeedMin.x, m_InitialSpeedMax.x), Random.Range(m_InitialSpeedMin.y, m_InitialSpeedMax.y));

        m_Vel = vel;
        m_IsStopPushing = false;

        m_PS.Initialize(gameObject, true);
        m_PS.Play();

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        Vector2 toPlayer = CharacterController2D.Instance.transform.position - transform.position;
        float distance = toPlayer.magnitude;
        float duration = Time.time - m_StartTime;
        // Nearness counts only after one second, so the attack cannot despawn near the player
        // during its first second.
        if (((duration>1.0f) && (distance<m_ThresholdDistance)) || (duration>m_MaxDuration))
        {
            PoolSpawner.DeSpawn(gameObject);
            return;
        }

        // The pull uses direction only and grows linearly with age: at an age of 2 with force 1,
        // it adds 2 units per second toward the player. The 0.1 floor avoids dividing by a
        // near-zero distance.
        Vector2 newVel = m_Vel + toPlayer/Mathf.Max(distance, 0.1f) * m_AttrackForce * duration;

        if (!m_IsStopPushing && newVel.x<0)
        {
            if (transform.position.x < m_StopPushPosition)
            {
                OnEnd();
                m_IsStopPushing = true;
            }
        }

        Vector2 pos = transform.position;
        pos += newVel * Time.deltaTime;
        // Only x and y change; z is kept.
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);

        if (!m_IsStopPushing)
        {
            base.OnUpdate();
        }
    }
}
