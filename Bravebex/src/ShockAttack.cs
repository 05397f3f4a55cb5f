/*
 * A sweep attack that travels toward larger x at a speed from m_SpeedCurve times m_SpeedScale,
 * doing ordinary sweep hits with the pre-stop damage and repulse force. Once it is more than
 * m_StopDelta past its start x, it stops its particles, spawns m_StopEffect, hits everything in
 * m_BombArea once and runs OnEnd. It despawns itself m_StopDuration seconds later. The damage
 * getters, damage text flag and ApplyPhysics all branch on m_IsStop, so the same attack reports
 * different values before and after the stop.
 */
using UnityEngine;

public class ShockAttack : SweepAttack
{
    public float m_SpeedScale = 10.0f;
    public float m_StopDelta = 5.5f;
    public float m_StopDuration = 1.0f;
    public float m_PreBaseDamage = 10;
    public float m_PreRatioDamage = 0;
    public AnimationCurve m_SpeedCurve;
    public Vector2 m_RepluseForceBeforeStop = new Vector2(100, 300);
    public Bounds m_BombArea = new Bounds(Vector3.zero, Vector3.one);
    public GameObject m_StopEffect = null;

    float m_StopTime = 0;
    float m_InitialX = 0;
    bool m_IsStop = false;

    PSController m_PS = new PSController();

    protected override void OnStart()
    {
        m_IsStop = false;
        m_StopTime = 0;
        m_PS.Initialize(gameObject, true);
        m_PS.Play();
        m_InitialX = transform.position.x;
        base.OnStart();

        // Writes a one-time log event the first time this key is found not yet done.
        if(IxvaZo.FirstLogData.Ins.isNeverDone("KeyFistUsePetSkill"))
        {
            FirstEventNodeLogger.Ins.DoLog("FirstUsePetSkill");
            IxvaZo.FirstLogData.Ins.setDone("KeyFistUsePetSkill");
        }
    }

    protected override void OnUpdate()
    {
        if(m_IsStop && Time.time - m_StopTime > m_StopDuration)
        {
            PoolSpawner.DeSpawn(gameObject);
            return;
        }

        // The curve is sampled at the time since the sweep started. Position keeps advancing after
        // the stop until the despawn.
        float speed = m_SpeedCurve.Evaluate(Time.time - m_StartTime) * m_SpeedScale;
        if(!m_IsStop)
        {
            if(transform.position.x - m_InitialX > m_StopDelta)
            {
                m_StopTime = Time.time;
                m_IsStop = true;
                m_PS.Stop();
                PoolSpawner.Spawn(m_StopEffect, transform.position, Quaternion.identity);
                // The blast is applied before OnEnd so that OnEnd sends OnAttackEnd to the casters
                // it adds to m_Targets.
                LastAttack();
                OnEnd();
            }
        }

        transform.position += new Vector3(speed * Time.deltaTime, 0, 0);

        if (!m_IsStop)
        {
            // After the stop the base sweep no longer runs, so post-stop damage comes only from
            // LastAttack.
            base.OnUpdate();
        }
    }

    public override bool GetShowDamageText()
    {
        return m_IsStop;
    }

    public override float GetBaseDamage()
    {
        return m_IsStop ? base.GetBaseDamage() : m_PreBaseDamage;
    }

    public override float GetRatioDamage()
    {
        return m_IsStop ? base.GetRatioDamage() : m_PreRatioDamage;
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.blue;
        Bounds bounds = Utilities.TransformBounds(transform, m_BombArea);
        Gizmos.DrawWireCube(bounds.center, bounds.size);

        base.OnEditorDraw();
    }

    public override void ApplyPhysics(PartsTrack body)
    {
        if (!m_IsStop)
        {
            // Swaps in m_RepluseForceBeforeStop just for the base call and then restores the saved
            // force, leaving the post-stop force unchanged.
            Vector2 tmp = m_RepluseForce;
            m_RepluseForce = m_RepluseForceBeforeStop;
            base.ApplyPhysics(body);
            m_RepluseForce = tmp;
        }
        else
        {
            base.ApplyPhysics(body);
        }
    }

    void LastAttack()
    {
        Bounds bounds = Utilities.TransformBounds(transform, m_BombArea);
        int count = FastPhysics.Instance.OverlapAreaNonAlloc(bounds.min, bounds.max
                        , Utilities.CachedFastbodies, m_Caster.m_TargetLayer);
        for (int i = 0; i < count; ++i)
        {
            FastBody other = Utilities.CachedFastbodies[i];
            SkillCaster el = other.GetComponent<SkillCaster>();
            if (el != null && el.IsAlived())
            {
                // The blast reuses the sweep's target list, adding new casters and refreshing the
                // hit time of known ones.
                Target target = FindTarget(el);
                if(target == null)
                {
                    target = new Target();
                    target.target = el;
                    target.last_hit_time = Time.time;
                    m_Targets.Add(target);
                }
                else
                {
                    target.last_hit_time = Time.time;
                }

                el.OnGetAttack(this);
            }
        }
    }
}
