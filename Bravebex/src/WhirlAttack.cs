/*
 * Sweep attack in two phases. During the launch time it drags the caster's fastbody along x by
 * m_MoveSpeedCurve, snaps itself to the caster, and keeps game UI and slow motion off. After that
 * it moves along x by m_LaunchSpeedCurve minus the ground scroll speed and turns both back on
 * once. It despawns after m_DurationTime and stops its particles after m_EffectDurationTime. OnEnd
 * restores UI and slow motion if it ends before the launch.
 */
using UnityEngine;

public class WhirlAttack : SweepAttack
{
    public Vector2 m_FallSpeedMin = new Vector2(-1, 2);
    public Vector2 m_FallSpeedMax = new Vector2(1, 5);
    public AnimationCurve m_LaunchSpeedCurve;
    public AnimationCurve m_MoveSpeedCurve;

    public float m_DurationTime = 2.5f;
    public float m_EffectDurationTime = 2.0f;
    public float m_LaunchTime = 1.2f;
    public float m_LaunchSpeedScale = 3.0f;
    public float m_MoveSpeedScale = 3.0f;
    public float m_GlobalSpeedFactor = 1.0f;
    public float m_WhirlHeightMin = 4;
    public float m_WhirlHeightMax = 5;
    public float m_WhirlSpeed = 1;
    public float m_WhirlRadius = 2;
    public float m_WhirlCone = 0.3f;
    public float m_MinPosX = 5;

    PSController m_PS = new PSController();
    bool m_Launched;

    protected override void OnStart()
    {
        m_PS.Initialize(gameObject, true);
        m_PS.Play();
        m_Launched = false;

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        float killTime = Time.time - m_StartTime;

        if (killTime > m_DurationTime)
        {
            // Returns before base.OnUpdate on the despawn frame.
            poolable.DeSpawn();
            return;
        }

        if (m_PS.IsPlaying() && (killTime>m_EffectDurationTime))
        {
            m_PS.Stop();
        }

        if (killTime < m_LaunchTime)
        {
            // With a launch time of 1.2, at 0.6 seconds the curve is sampled at 0.5.
            float normalizedTime = killTime / m_LaunchTime;
            float movement = m_MoveSpeedCurve.Evaluate(normalizedTime) * m_MoveSpeedScale * Time.deltaTime;

            m_Caster.fastbody.position += new Vector2(movement, 0);
            transform.position = m_Caster.transform.position;
            UIInterface.Instance.EnableGameUI(false);
            // Repeated on every launch frame, not once.
            SceneManager.Instance.EnableSlowMotion(false);
        }
        else
        {
            Vector3 position = transform.position;

            //GroundLayer scroll away
            float scrollAwaySpeed = SceneManager.Instance.m_SceneLevel.GroundLayerSpeed();
            float globalSpeed = SceneManager.Instance.m_GlobalSpeed;
            // Ground speed scaled by how far the global speed exceeds 1: a global speed of 2 and a
            // ground speed of 3 give 1.5, and a global speed of 1 gives 0.
            float modifiedGlobalSpeed = (globalSpeed - 1) * scrollAwaySpeed/globalSpeed;
            float layerVel = Utilities.CalcuateLayerVelocity(modifiedGlobalSpeed, 0f) * m_GlobalSpeedFactor;

            // Maps the span from launch time to duration onto 0-1: with 1.2 and 2.5, a killTime of
            // 1.85 gives 0.5.
            float normalizedTime = (killTime-m_LaunchTime) / (m_DurationTime-m_LaunchTime);
            float velocity = m_LaunchSpeedCurve.Evaluate(normalizedTime) * m_LaunchSpeedScale - layerVel;

            // Leftward motion stops once x is below m_MinPosX, so the attack cannot drift further
            // back.
            if (velocity<0 && position.x<m_MinPosX)
            {
                velocity = 0;
            }

            position.x += velocity * Time.deltaTime;
            transform.position = position;

            // UI and slow motion come back on the first post-launch frame only.
            if (!m_Launched)
            {
                UIInterface.Instance.EnableGameUI(true);
                SceneManager.Instance.EnableSlowMotion(true);
                m_Launched = true;
            }
        }

        base.OnUpdate();
    }

    protected override void OnEnd()
    {
        // Covers an end during the launch phase. If the caster is dead at that point, UI and slow
        // motion are not turned back on here.
        if (!m_Launched && m_Caster.IsAlived())
        {
            UIInterface.Instance.EnableGameUI(true);
            SceneManager.Instance.EnableSlowMotion(true);
        }

        base.OnEnd();
    }
}
