/*
 * Runs a suicide-bomb enemy as a state machine driven from OnMove. It waits until the player is
 * within m_CastRadius on the x axis, then moves onto a bind point: an object tagged "wuqi_bomb",
 * or the player if there is none. It stays pinned there while a light effect and a looping sound
 * play, and it explodes after m_DetonateTime. Being killed, or hit by one of the listed attack
 * types, instead launches it on a ballistic arc that ends in the same explosion. m_LastStateTime
 * timestamps every transition, and m_HurtCaster decides whose target layer the explosion and the
 * collision tests use.
 */
using UnityEngine;

public class BombAI : SimpleAI 
{
    /// <summary>
    /// Init, Approach and Light each fall through to Fly once the bomb is no longer alive;
    /// eBombFinish is terminal and OnMove does nothing in it.
    /// </summary>
    private enum BombState
    {
        eInitState,
        eApproachState,
        eLightState,
        eFlyState,
        eBombState,
        eBombFinish,
    }

    public GameObject m_LightEffect;
    public GameObject m_BombEffect;
    public AudioItem m_LightSound;
    public Bounds m_LightStateBound;
    public float m_DetonateTime = 2.0f;
    public float m_CastRadius = 1.0f;
    public float m_HurtRadius = 0.5f;
    public Vector2 m_DeadFlyPosition = new Vector2(10.0f, 0.0f);
    public float m_DeadFlyGravity = 1.0f;
    public float m_DeadFlyTimeMin = 0.3f;
    public float m_DeadFlyTimeMax = 1.0f;
    /// <summary>
    /// Controls the m_LightEffect particles: it is initialized in OnStart and played only from the
    /// moment the light phase begins.
    /// </summary>
    private PSController m_LightEffectPS = new PSController();

    private BombState m_BombState = BombState.eInitState;
    private DummyAttack m_DummyAttack = null; 
    private GameObject m_Wuqi = null;
    private float m_LastStateTime = 0;
    /// <summary>
    /// Whose target layer the explosion uses: this bomb by default, switched in EnterFlyState to
    /// the caster of the last attack that hit it.
    /// </summary>
    private SkillCaster m_HurtCaster = null;
    private BaseAttack m_LastGetAttack = null;
    /// <summary>
    /// Collider bounds captured in OnAwake and restored whenever the bomb leaves the light phase,
    /// since that phase swaps in m_LightStateBound.
    /// </summary>
    private Bounds m_OrigianlLocalBounds = new Bounds();
    protected override void OnAwake() 
    {
        base.OnAwake();
        m_DummyAttack = GetComponent<DummyAttack>();
        m_OrigianlLocalBounds = fastbody.localbounds;
    }

	/// <summary>
	/// Resets every per-run field so the bomb restarts in eInitState with its original bounds; the
	/// tagged bind object is looked up only while m_Wuqi is still null.
	/// </summary>
	protected override void OnStart() 
    {
        base.OnStart();
        if (m_Wuqi == null)
        {
            m_Wuqi = Utilities.FindWithTag("wuqi_bomb");
        }
        fastbody.localbounds = m_OrigianlLocalBounds;
        m_LastStateTime = Time.time;
        m_BombState = BombState.eInitState;
        m_HurtCaster = this;
        m_LastGetAttack = null;
        m_LightEffectPS.Initialize(m_LightEffect, true);
	}

	/// <summary>
	/// Only Init and Approach run the base movement; from the light phase on, position comes from
	/// this class's own state code or from physics.
	/// </summary>
	protected override void OnMove() 
    {
        switch (m_BombState)
        {
            case BombState.eInitState:
                base.OnMove();
                OnInitState();
                break;
            case BombState.eApproachState:
                base.OnMove();
                OnApproachState();
                break;
            case BombState.eLightState:
                OnLightState();
                break;
            case BombState.eFlyState:
                OnFlyState();
                break;
            case BombState.eBombState:
                OnBombState();
                break;
            case BombState.eBombFinish:
                break;
        }
	}

    /// <summary>
    /// A successful hit is stored so a later launch knows its caster; if it is one of the listed
    /// types, it also launches the bomb unless it is already flying, and turns eMove into
    /// eGetPushingBack.
    /// </summary>
    public override DamageResult OnGetAttack(BaseAttack attack)
    {
        DamageResult ret = base.OnGetAttack(attack);
        if (ret)
        {
            m_LastGetAttack = attack;
            System.Type attackType = attack.GetType();
            if (attackType == typeof(DashAttack) || attackType == typeof(JetAttack) || attackType == typeof(WhirlAttack) ||
                attackType == typeof(WaveAttack) || attackType == typeof(ShockAttack) || attackType == typeof(MadAttack) || attackType == typeof(ShadowAttack))
            {
                if (m_BombState != BombState.eFlyState)
                {
                    EnterFlyState();
                }
                if (m_State == State.eMove)
                {
                    m_State = State.eGetPushingBack;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Records the killing attack before the base death handling, so EnterFlyState can credit the
    /// explosion to that attacker once IsAlived turns false.
    /// </summary>
    protected override bool OnDie(BaseAttack attack)
    {
        m_LastGetAttack = attack;
        return base.OnDie(attack);
    }

    /// <summary>
    /// During flight the base out-of-world test is skipped, so leaving the world area on the arc
    /// does not count.
    /// </summary>
    protected override bool IsOutOfWorld() 
    {
        if (m_BombState == BombState.eFlyState)
        {
            return false;
        }
        return base.IsOutOfWorld();
	}

    protected override bool CanBePushed() 
    {
        return false;
    }

    protected override void OnEditorDraw()
    {
        Gizmos.color = Color.blue;
        // Draws m_LightStateBound, the collider bounds used while lit, in world space.
        Bounds worldBound = Utilities.TransformBounds(transform, m_LightStateBound);
        Gizmos.DrawWireCube(worldBound.center, worldBound.size);
        base.OnEditorDraw();
    }
    
    private void OnInitState()
    {
        if (!IsAlived())
        {
            EnterFlyState();
        }
        else if (CharacterController2D.Instance.IsAlived())
        {
            // Only horizontal distance matters; e.g. with m_CastRadius 1, a bomb at x 5.5 triggers
            // for a player at x 4.8 at any height.
            float distanceX = Mathf.Abs(transform.position.x - CharacterController2D.Instance.transform.position.x);
            if (distanceX < m_CastRadius)
            {
                EnterApproachState();
            }
        }
    }

    private void OnApproachState()
    {
        if (!IsAlived())
        {
            EnterFlyState();
        }
        else
        {
            // Kinematic so the body's own physics does not act against the manual steering below.
            fastbody.Kinematic = true; 
            Vector3 position = GetBindPosition();
            Vector3 delta = position - transform.position;
            // The 0.5 s timeout makes sure the light phase starts even if the bind point keeps
            // moving away.
            if (delta.magnitude < 0.3f ||Time.time - m_LastStateTime > 0.5f)
            {
                EnterLightState();
            }
            else
            {
                // Moves a fixed share of the remaining gap each frame: a gap of 1.0 and a 0.02 s
                // frame give a step of 0.3, so it slows as it closes in.
                Vector2 deltaMove = delta * Time.deltaTime * 15.0f;
                fastbody.position += deltaMove;
            }
        }
    }

    private void OnLightState()
    {
        // Re-pins to the bind point every frame so the lit bomb follows whatever it latched onto.
        fastbody.Kinematic = true;
        fastbody.position = GetBindPosition();
        animator.SetBool("GetPushed", true);
        if (!IsAlived())
        {
            animator.SetBool("GetPushed", false);
            EnterFlyState();
        }
        else if (Time.time - m_LastStateTime > m_DetonateTime)
        {
            animator.SetBool("GetPushed", false);
            EnterBombState();
        }
    }

    private void OnFlyState()
    {
        // Applied every frame because the launch velocity set in EnterFlyState is computed for
        // this gravity scale.
        fastbody.gravityScale = m_DeadFlyGravity;

        // Explodes at m_DeadFlyTimeMax at the latest, or earlier on touching a body in the target
        // layer, but only after m_DeadFlyTimeMin has passed, so a touch at launch does not set it
        // off.
        if (Time.time - m_LastStateTime > m_DeadFlyTimeMax || (Time.time - m_LastStateTime > m_DeadFlyTimeMin && TestColliderWithOthers()))
        {
            EnterBombState();
        }
    }

    /// <summary>
    /// The bomb state lasts one frame: damage is dealt on entry, and the next OnMove moves on to
    /// eBombFinish.
    /// </summary>
    private void OnBombState()
    {
        EnterBombFinishState();
    }

    private void EnterApproachState()
    {
        m_LastStateTime = Time.time;
        m_BombState = BombState.eApproachState;
    }

    private void EnterLightState()
    { 
        m_LightEffectPS.Play();
        m_LastStateTime = Time.time;
        m_BombState = BombState.eLightState;
        // Swaps in the lit collider bounds; both exits, fly and bomb, restore the original ones.
        fastbody.localbounds = m_LightStateBound;
        SoundManager.PlayLoop(m_LightSound, 0f, false);
    }

    /// <summary>
    /// Launches toward world x m_DeadFlyPosition.x and a height of m_DeadFlyPosition.y above the
    /// road, timed to reach that point after m_DeadFlyTimeMax.
    /// </summary>
    private void EnterFlyState()
    { 
        // The attacker that last hit the bomb becomes the hurt caster, so the explosion and the
        // collision tests use that attacker's target layer.
        if(m_LastGetAttack)
        {
            m_HurtCaster = m_LastGetAttack.m_Caster;
        }
        SoundManager.StopLoop(m_LightSound, 0f);
        float deltaY = SceneManager.Instance.m_SceneLevel.RoadHeight
                     + m_DeadFlyPosition.y - fastbody.position.y;
        float xVelocity = (m_DeadFlyPosition.x - fastbody.position.x) / m_DeadFlyTimeMax;
        // Solves y0 + v·T + ½·g·s·T² = target for v; e.g. deltaY 0, T 1, s 1 and gravity.y −10
        // give v = 5, while going from x 4 to x 10 over T 1 gives xVelocity 6.
        float yVelocity = deltaY / m_DeadFlyTimeMax - 0.5f * FastPhysics.Instance.gravity.y * m_DeadFlyGravity * m_DeadFlyTimeMax;
        fastbody.localbounds = m_OrigianlLocalBounds;
        fastbody.Kinematic = false;
        fastbody.velocity = new Vector2(xVelocity, yVelocity);

        m_LastStateTime = Time.time;
        m_BombState = BombState.eFlyState;
        m_ThornAttack = null;
        animator.SetTrigger("Die");
    }

    private void EnterBombState()
    {
        if (m_BombEffect != null)
        {
            PoolSpawner.Spawn(m_BombEffect, transform.position, transform.rotation, null);
        }
        SoundManager.StopLoop(m_LightSound, 0f);
        m_LightEffectPS.Stop();
        // Hits every alive SkillCaster within m_HurtRadius on the hurt caster's target layer with
        // m_DummyAttack credited to that caster; the caster is set back to this bomb after the
        // loop.
        int num = FastPhysics.Instance.OverlapCircleNonAlloc(fastbody.position, m_HurtRadius,
                                                    Utilities.CachedFastbodies, (int)m_HurtCaster.m_TargetLayer);
        m_DummyAttack.m_Caster = m_HurtCaster;
        for (int i = 0; i < num; i++)
        {
            FastBody victim = Utilities.CachedFastbodies[i];
            SkillCaster caster = victim.GetComponent<SkillCaster>();
            if (caster != null && caster.IsAlived())
            {
                caster.OnGetAttack(m_DummyAttack);
            }
        }
        m_DummyAttack.m_Caster = this;

        // Calls the base death directly rather than this class's OnDie, so m_LastGetAttack is not
        // overwritten; then it forces zero life and the Dead state.
        base.OnDie(m_DummyAttack);
        m_BattleData.LifeCur = 0;
        m_CasterState = CasterState.Dead;
        fastbody.localbounds = m_OrigianlLocalBounds;

        m_LastStateTime = Time.time;
        m_BombState = BombState.eBombState;
    }

    private void EnterBombFinishState()
    {
        m_LastStateTime = Time.time;
        m_BombState = BombState.eBombFinish;
    }

    private bool TestColliderWithOthers()
    {
        // Overlaps the current world bounds with the hurt caster's target layer and ignores the
        // bomb's own body.
        Bounds bound = fastbody.bounds;
        int num = FastPhysics.Instance.OverlapAreaNonAlloc(bound.min, bound.max, Utilities.CachedFastbodies, (int)m_HurtCaster.m_TargetLayer);
        for (int i = 0; i < num; i++)
        {
            FastBody victim = Utilities.CachedFastbodies[i];
            if (victim.gameObject != this.gameObject)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Prefers the tagged bind object and falls back to the player; in eFixedHeight mode only x and
    /// z follow the target, and the bomb keeps its own height.
    /// </summary>
    private Vector3 GetBindPosition()
    {
        if (m_Wuqi)
        {
            if(m_FlyMode == FlyMode.eFixedHeight)
            {
                return new Vector3(m_Wuqi.transform.position.x, transform.position.y, m_Wuqi.transform.position.z);
            }
            else
            {
                return m_Wuqi.transform.position;
            }
        }
        if(m_FlyMode == FlyMode.eFixedHeight)
        {
            return new Vector3(CharacterController2D.Instance.transform.position.x, transform.position.y, CharacterController2D.Instance.transform.position.z);
        }
        else
        {
            return CharacterController2D.Instance.transform.position;
        }
    }
}
