/*
 * A trap that flies along a gravity-bent arc from a randomly picked starting speed and can be
 * stopped by the road. OnStart resets the per-run state and starts the main particle effect.
 * OnMove integrates velocity each frame until a hit. A hit test, or dropping below the road, calls
 * SpawnHitEffect, which plays the impact and records a time. IsOutOfWorld then uses that time to
 * retire the trap after m_DieDelayTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurveTrapAI : TrapAI
{
    /// <summary>
    /// Vertical offsets added to m_InitSpeed.y at start, one picked at random per run; the list
    /// needs at least one entry or indexing fails.
    /// </summary>
    public List<float> m_ListRandomSpeedOffsetY;

    public Vector2 m_InitSpeed;
    private Vector2 m_CurSpeed;

    public bool m_IsAngleFollowPath;
    public bool m_IsBoomReachRoad;
    public bool m_DeactiveOnRoad;
    public float m_RoadOffsetY;
    public Vector2 m_Gravity = new Vector2(0, -1);

    public float m_DieDelayTime = 1;

    public AudioItem m_HitSound;
    public Vector3 m_HitCameraShake;
    public GameObject m_HitEffect;
    public GameObject m_HitEffectAir;

    public GameObject m_MainEffect;
    PSController m_PS = new PSController();

    private bool m_TouchGround;
    private bool m_Triggered;
    private bool m_Deactive;
    private float m_StartDieTime;

    protected override void OnAwake()
    {
        m_PS.Initialize(m_MainEffect, true);
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Random.Range with int bounds excludes the upper bound, so every index stays valid.
        int index = Random.Range(0, m_ListRandomSpeedOffsetY.Count);
        float offsetY = m_ListRandomSpeedOffsetY[index];
        m_CurSpeed = new Vector2(m_InitSpeed.x, m_InitSpeed.y + offsetY);
        m_Triggered = false;
        m_TouchGround = false;
        m_Deactive = false;
        // A negative value means no impact has happened; OnMove only moves the trap while it stays
        // negative.
        m_StartDieTime = -1;
        m_PS.Play();
    }

    protected override void OnMove()
    {
        if (!IsAlived())
        {
            return;
        }

        if (!m_Triggered)
        {
            m_Triggered = true;
        }


        if (m_Triggered)
        {
            if (m_StartDieTime < 0)
            {
                float dt = Time.deltaTime;
                // Trapezoidal step: with speed (2, 0), gravity (0, -1) and dt 0.1, newSpeed is (2,
                // -0.1) and delta is (0.2, -0.005).
                Vector2 newSpeed = m_CurSpeed + m_Gravity * dt;
                Vector2 delta = (m_CurSpeed + newSpeed) * (0.5f * dt);

                if (!m_IsBoomReachRoad)
                {
                    // When the step would reach or pass road height plus m_RoadOffsetY, delta.y is
                    // cut so the trap lands exactly on that line.
                    if (transform.position.y + delta.y <= SceneManager.Instance.m_SceneLevel.RoadHeight + m_RoadOffsetY)
                    {
                        delta.y = SceneManager.Instance.m_SceneLevel.RoadHeight + m_RoadOffsetY - transform.position.y;
                        m_TouchGround = true;
                    }
                }

                if (!m_IsBoomReachRoad && m_TouchGround && m_DeactiveOnRoad)
                {
                    m_Deactive = true;
                    m_PS.Stop();
                }

                if (m_Deactive)
                {
                    // A deactivated trap no longer follows its arc and just scrolls left with the
                    // ground layer.
                    float layerDelta = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), 0);
                    transform.position += new Vector3(-layerDelta, 0);
                }
                else
                {
                    // The horizontal step is corrected by the layer speed minus one, scaled by dt.
                    Vector3 displacement = new Vector3(delta.x - (GetLayerGlobalSpeed() - 1) * dt, delta.y, 0);

                    m_CurSpeed = newSpeed;
                    transform.position += displacement;

                    if (m_IsAngleFollowPath && !m_TouchGround)
                    {
                        var radian = Mathf.Atan2(m_CurSpeed.y, m_CurSpeed.x);
                        // Radians to degrees, less 180, so a leftward velocity such as (-1, 0)
                        // gives a rotation of 0.
                        var angle = 180 / Mathf.PI * radian;
                        Vector3 eulerVec = new Vector3(0, 0, angle - 180);
                        transform.rotation = Quaternion.Euler(eulerVec);
                    }

                    var hitTestResult = HitTest();

                    if (hitTestResult != EHitResult.eNoHit ||
                       (m_IsBoomReachRoad && transform.position.y < SceneManager.Instance.m_SceneLevel.RoadHeight))
                    {
                        SpawnHitEffect();
                    }
                }
            }
        }
        else
        {
            base.OnMove();
        }
    }

    protected override bool IsOutOfWorld()
    {
        // Once an impact time is set, the trap counts as out of the world after m_DieDelayTime
        // seconds.
        if (m_StartDieTime >= 0 && Time.time - m_StartDieTime > m_DieDelayTime)
        {
            return true;
        }

        return base.IsOutOfWorld();
    }

    void SpawnHitEffect()
    {
        m_PS.Stop();

        // Near the road it spawns the ground effect, otherwise the air effect; the impact time is
        // set only when the chosen prefab is assigned.
        if (transform.localPosition.y < SceneManager.Instance.m_SceneLevel.RoadHeight + 0.5f)
        {
            if (m_HitEffect != null)
            {
                PoolSpawner.Spawn(m_HitEffect, transform.position, transform.rotation);
                m_StartDieTime = Time.time;
            }
        }
        else
        {
            if (m_HitEffectAir != null)
            {
                PoolSpawner.Spawn(m_HitEffectAir, transform.position, transform.rotation);
                m_StartDieTime = Time.time;
            }
        }

        RootCamera.Instance().Shake(m_HitCameraShake.x, m_HitCameraShake.y, m_HitCameraShake.z);
        SoundManager.PlayOnce(m_HitSound);
        OnOutBreakTrigger();
    }
}
