/*
 * Drives the player character of a side-scrolling runner. Each frame, OnUpdate integrates the
 * character's own velocity and gravity, snaps it onto the ground or the road height, advances a
 * two-step jump state machine, probes for obstacles ahead, and ages the combo, silence and
 * break-window timers. Input enters through DoJump and DoSkill, which choose an attack id and fire
 * animator triggers; animation events then call back into OnAttack and OnComboCheck, which spawn
 * the attacks and decide whether a short combo continues. OnSkillStart and OnSkillEnd keep the
 * per-skill flags in step, and those flags gate immunity, dust, pushing and auto-positioning.
 * Death comes either from damage (OnDie) or from crossing the dead line (DeadTest); both first
 * consume dead-use buff props, and SetDead then schedules either a revive or the game-over window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Overrides the SkillCaster lifecycle hooks (OnAwake, OnStart, OnUpdate, OnMove) and its
/// animation-event callbacks. The static Instance is assigned in OnAwake so other code can reach
/// the player.
/// </summary>
public class CharacterController2D : SkillCaster
{
    /// <summary>
    /// Layers that the forward ray in UpdateFrontBlock can hit.
    /// </summary>
    public LayerMask m_FrontCheckLayer;
    /// <summary>
    /// Sampled by seconds since the jump started and multiplied by m_JumpCurveScale to give the
    /// vertical velocity during the first 0.5 s of a first jump.
    /// </summary>
    public AnimationCurve m_JumpCurve;
    public float m_JumpCurveScale = 7;
    public AnimationCurve m_SecondJumpCurve;
    public float m_SecondJumpCurveScale = 7;
    public float m_HitAngle = 1;
    public GameObject m_TrailEffect;
    public GameObject m_ZapEffect;
    public GameObject m_DashCameraAnim;
    public GameObject m_Mounts;
    /// <summary>
    /// DeadTest kills the character once its x falls below the x value or its y falls below the y
    /// value, after a 2 s grace period.
    /// </summary>
    public Vector2 m_DeadLine = new Vector2(-20, 0);
    /// <summary>
    /// Only y is used for the respawn height; x is the home position that AutoRecoverPos pulls
    /// toward and that AutoAdaptSceneGlobalSpeed compares against.
    /// </summary>
    public Vector3 m_SpawnPos = new Vector3(2.810255f, 3.611919f, 0);
    /// <summary>
    /// Seconds allowed between hits before OnUpdate resets the long combo counter.
    /// </summary>
    public float m_ComboMaxInterval = 1;
    public float m_FrontCheckDistance = 1;
    public float m_DashDurationTime = 2;
    /// <summary>
    /// Once the running dash has less than this many seconds left, the dash camera animation gets
    /// its DashEnd trigger.
    /// </summary>
    public float m_DashCameraEndTime = 1;
    public float m_DeadGlobalSpeed = 0.7f;
    /// <summary>
    /// Delay before revive or game over when death comes from damage; m_DeadGameOverDelay2 is used
    /// when the character crosses the dead line.
    /// </summary>
    public float m_DeadGameOverDelay1 = 1.5f;
    public float m_DeadGameOverDelay2 = 0.5f;
    public Vector3 m_DeadCameraShake;
    public Vector3 m_WoundCameraShake;
    /// <summary>
    /// Extra x added by GetPushPoistion for each skill state, so a skill can push things further
    /// ahead than the thorn area reaches.
    /// </summary>
    public float m_ExtraDashingPushDistance = 0.5f;
    public float m_ExtraJetingPushDistance = 1f;
    public float m_ExtraWhirlingPushDistance = 1f;
    /// <summary>
    /// x scales the pull toward a target on the right and y the pull toward a target on the left; y
    /// also scales how much the scene speeds up in AutoAdaptSceneGlobalSpeed.
    /// </summary>
    public Vector2 m_AutoRecoverSpeedFactor = new Vector2(2.5f, 6f);
    public Poolable m_JumpEffect;
    public Poolable m_JumpOnGroundEffect;
    public Poolable m_SecondJumpEffect;
    public SoundFX m_SoundFX;
    public string m_SpecialSkillSprite = "SkillWhirl";

    [HideInInspector]
    public Vector3 m_TargetPos;
    [HideInInspector]
    public GradeTips m_GradeTips;
    [HideInInspector]
    public BreakTrigger m_BreakTrigger;
    [HideInInspector]
    public bool m_CanAutoAdaptSpeed;

    [HideInInspector]
    public Dictionary<string, float> m_UsageEffectTimeTable = new Dictionary<string, float>();
    [HideInInspector]
    public Hashtable m_UniqueTable = new Hashtable();
    [HideInInspector]
    public Animator animator;
    [HideInInspector]
    public ExtraData m_ExtraData;

    // Singleton
    public static CharacterController2D Instance;

    // Private
    private JumpState m_JumpState;
    /// <summary>
    /// Non-null while a time freeze or revive effect is active; in that state input, damage, dust
    /// and dead-line checks are all blocked.
    /// </summary>
    private TimeFreeze m_TimeFreezeInst;
    private PSController m_ZapPS = new PSController();
    private PSController m_TrailPS = new PSController();
    private bool m_Dashing;
    private bool m_Jeting;
    private bool m_Whirling;
    private bool m_Mading;
    private bool m_Shadowing;
    /// <summary>
    /// Indexed by the attack id carried in animation events, so ids must stay below 10; slot 1
    /// holds the jet and slot 2 the dash.
    /// </summary>
    private SweepAttack[] m_CurrentAttacks = new SweepAttack[10];
    private UnscaleTime unscaleTime;
    private float m_JumpTime;
    private ThornAttack m_ThornAttack;
    private ShortCombo m_ShortCombo;
    private LongCombo m_LongCombo;
    /// <summary>
    /// Seconds since the last ResetAlive; DeadTest ignores the dead line until this passes 2.
    /// </summary>
    private float m_LifeTime;
    /// <summary>
    /// Makes the entrance animation play on the first ResetAlive only, unless forceEntrance is
    /// passed.
    /// </summary>
    private bool m_FirstRespawned = false;
    private bool m_AutoAdaptedGlobalSpeed = false;
    private ComboTips m_ComboTips;
    /// <summary>
    /// Zero when the forward ray hits nothing; otherwise hit distance minus check distance, which
    /// is zero or negative. For example, a check distance of 1 and a hit at 0.3 give -0.7.
    /// </summary>
    private float m_FrontBlocked = 0;
    private GameObject m_DashCameraAnimInst = null;
    /// <summary>
    /// While set, death is deferred and life is held at 1. When a DashAttack ends, the flag is
    /// cleared and OnDie runs with life 0.
    /// </summary>
    private bool m_HasDeadSkillBuffProp = false;
    private bool m_InAttackBreakWindow = false;
    private float m_AttackBreakWindowTime = 0;
    private float m_BreakWindowDuration = 0;
    private ScreenWound m_ScreenWound;
    private int m_DeadCount = 0;
    /// <summary>
    /// Id whose combo check failed; OnAttack stops casting that id from later events until DoSkill
    /// resets this to -1.
    /// </summary>
    private int m_ComboCheckFailedID = -1;
    private bool m_NoGravity = false;
    private bool m_BreakAttackStarted = false;
    /// <summary>
    /// Reset only in OnAwake, so the revive buff can fire once for this component's lifetime.
    /// </summary>
    private bool m_ReviveBuffUsed = false;
    private Vector2 m_Velocity = Vector2.zero;
    private float m_LastTriggerAttackTime = 0f;
    /// <summary>
    /// Silence length from the last chain attack; while it is above zero, the cooldown buttons stay
    /// disabled until m_ChenMoDurationEndTime.
    /// </summary>
    private float m_ChenMoDuration = 0f;
    private float m_ChenMoDurationEndTime = 0f;

    protected override void OnAwake()
    {
        // The tagged ComboTips, GradeTips and ScreenWound objects must exist in the scene before
        // this runs.
        animator = GetComponentInChildren<Animator>();
        unscaleTime = GetComponent<UnscaleTime>();
        m_ThornAttack = GetComponentInChildren<ThornAttack>();
        m_BreakTrigger = GetComponentInChildren<BreakTrigger>();
        m_ComboTips = Utilities.FindWithTag("ComboTips").GetComponent<ComboTips>();
        m_GradeTips = Utilities.FindWithTag("GradeTips").GetComponent<GradeTips>();
        m_ScreenWound = Utilities.FindWithTag("ScreenWound").GetComponent<ScreenWound>();
        m_ZapPS.Initialize(m_ZapEffect, true);
        m_ReviveBuffUsed = false;        

        // Assigned before base.OnAwake so that anything the base triggers can already reach
        // Instance.
        Instance = this;
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();

        UIInterface.Instance.ShowSpecialSkillButton(m_SpecialSkillSprite);
        m_ZapPS.Stop();
        // Puts the character into its spawn state: position, life, flags, combos and the trail
        // effect.
        ResetAlive();
    }

    protected override void OnUpdate()
    {
        // Physics and jump state update before the base update, and the animator parameters below
        // read m_Grounded after it.
        UpdatePhysics();
        UpdateJumpState();
        UpdateFrontBlock();
        base.OnUpdate();

        m_LifeTime += Time.deltaTime;

        animator.SetBool("Grounded", m_Grounded);
        animator.SetFloat("Speed", GetAnimMoveSpeed());
        
        DeadTest();

        // Slot 2 is cleared when a time-freeze skill starts, so this waits for the new dash to be
        // stored before it ends the camera animation.
        if (m_DashCameraAnimInst != null && m_CurrentAttacks[2] != null &&
            ((DashAttack)m_CurrentAttacks[2]).RemainedTime() < m_DashCameraEndTime)
        {
            m_DashCameraAnimInst.GetComponent<Animator>().SetTrigger("DashEnd");
            m_DashCameraAnimInst = null;
        }

        if (Time.time - m_LongCombo.LastHitTime > m_ComboMaxInterval)
        {
            ResetLongCombo();
        }

        // Restores the cooldown buttons when the silence runs out and zeroes both silence fields.
        if (m_ChenMoDuration > 0 && m_ChenMoDurationEndTime <= Time.time)
        {
            m_ChenMoDuration = m_ChenMoDurationEndTime = 0;
            (UIInterface.Instance as ControlUIManager).setCDBtnControlEnable(true);
        }

        if (m_InAttackBreakWindow && Time.time - m_AttackBreakWindowTime > m_BreakWindowDuration)
        {
            m_InAttackBreakWindow = false;
        }

        // Once attack layer 1 is back in its Empty state, clearing AttackEnd stops an earlier exit
        // value from affecting the next attack.
        if (animator.GetCurrentAnimatorStateInfo(1).IsName("Empty")) // Do not use FullName
        {
            animator.SetInteger("AttackEnd", 0);
        }
    }

    protected override bool OnGroundCheck()
    {
        // Grounded if the base check passes, if the bottom of the body is below the road height,
        // or if the ground-check circle overlaps the ground layer.
        if (base.OnGroundCheck()) return true;

        if (fastbody.bounds.min.y < SceneManager.Instance.m_SceneLevel.RoadHeight)
            return true;

        return FastPhysics.Instance.OverlapCircle(m_GroundCheck.transform.position, m_GroundCheckRadius, m_GroundCheckLayer) != null;
    }

    protected override void OnMove()
    {
        AutoRecoverPos();
        AutoAdaptSceneGlobalSpeed();

        DeadMove();
    }

    /// <summary>
    /// Succeeds only when a Revive buff is present and unused. It schedules DoRevive after the same
    /// delay the game-over window would have used and returns true, so SetDead skips game over.
    /// </summary>
    bool ReviveTest(float delay)
    {
        ReviveBuffData reviveData = m_BuffPool.Buff.Revive;
        if (reviveData != null && !m_ReviveBuffUsed)
        {
            m_ReviveBuffUsed = true;
            Invoke("DoRevive", delay);
            return true;
        }
        else
        {
            return false;
        }
    }

    void DoRevive()
    {
        ReviveBuffData reviveData = m_BuffPool.Buff.Revive;
        GameObject reviveEffect = reviveData.m_ReviveEffect;
        if (reviveEffect != null)
        {
            // Spawned at the prefab's own position and rotation, not at the character's. The
            // TimeFreeze it carries keeps the character immune until its OnInvoke callback,
            // StopZapEffect, clears m_TimeFreezeInst.
            GameObject go = PoolSpawner.Spawn(reviveEffect, reviveEffect.transform.position, reviveEffect.transform.rotation);
            m_TimeFreezeInst = go.GetComponent<TimeFreeze>();
            m_TimeFreezeInst.OnInvoke = StopZapEffect;
            m_TimeFreezeInst.SetReviving(reviveData.DashDuration, reviveData.ReviveLifePercent); 
        }
    }

    protected override bool OnDie(BaseAttack attack)
    {
        // A dead-use SkillBuff prop is already active, so the character survives at 1 life.
        if (m_HasDeadSkillBuffProp)
        {
            m_BattleData.LifeCur = 1;
            return false;
        }
        else
        {
            // Consumes every dead-use prop; when none of them is a SkillBuff, the character dies
            // with the death animation and m_DeadGameOverDelay1.
            CheckDeadSkillBuffProp();

            if (!m_HasDeadSkillBuffProp)
            {
                SetDead(m_DeadGameOverDelay1, true);

                return base.OnDie(attack);
            }
            else
            {
                m_BattleData.LifeCur = 1;
                return false;
            }
        }
    }

    protected override bool CanEmitDust()
    {
        return m_Grounded && IsAlived() && m_TimeFreezeInst == null && !m_Jeting && !m_Mading && !m_Shadowing;
    }

    public override void OnKill(SkillCaster target)
    {
        // For example, AngleAward 10 with buff ratio 0.2 and extra ratio 0.1 adds 13 power. Score
        // uses the boss or mob ratio, and diamonds are added without any ratio.
        float angerExtraRatio = m_BuffPool.Buff.Adding.ExtraAngerAwardRatio + m_ExtraData.ExtraAngerAwardRatio;
        float scoreExtraRatio = target is BossAI ? m_BuffPool.Buff.Adding.ExtraBossScoreAwardRatio : m_BuffPool.Buff.Adding.ExtraMobScoreAwardRatio;
        IncreaseAngle(target.m_BattleData.AngleAward * (1 + angerExtraRatio));
        SceneManager.Instance.m_TotalScore += target.m_BattleData.ScoreAward * (1 + scoreExtraRatio);
        SceneManager.Instance.m_TotalDiamonds += target.m_BattleData.DiamondAward;

        base.OnKill(target);
    }

    public override void OnSkillStart(BaseAttack attack)
    {
        // Uses exact type matches, so subclasses of these attacks set no flag. The flags are read
        // by IsImmuneAttack, CanEmitDust, AutoRecoverPos and GetPushPoistion.
        if (attack.GetType() == typeof(DashAttack))
        {
            m_Dashing = true;
        }
        else if (attack.GetType() == typeof(JetAttack))
        {
            m_Jeting = true;
        }
        else if (attack.GetType() == typeof(WhirlAttack))
        {
            m_Whirling = true;
        }
        else if (attack.GetType() == typeof(MadAttack))
        {
            m_Mading = true;
        }
        else if (attack.GetType() == typeof(ShadowAttack))
        {
            // The shadow skill removes all active buffs and hides the trail until OnSkillEnd shows
            // it again.
            m_Shadowing = true;
            m_BuffPool.ClearBuffs();
            m_TrailEffect.SetActive(false);
        }

        base.OnSkillStart(attack);
    }

    public override void OnSkillEnd(BaseAttack attack)
    {
        if (attack.GetType() == typeof(DashAttack))
        {
            m_Dashing = false;

            // Carries out the death deferred by a SkillBuff prop. OnDie checks props again, so a
            // further dead-use SkillBuff prop can defer it once more.
            if (m_HasDeadSkillBuffProp)
            {
                m_HasDeadSkillBuffProp = false;
                this.m_BattleData.LifeCur = 0;
                this.OnDie(null);
            }
        }
        else if (attack.GetType() == typeof(JetAttack))
        {
            // Jet and wave endings open a break window lasting the attack's m_BreakWindowTime;
            // OnUpdate closes it, and IsAttackBreakWindow reports it.
            m_AttackBreakWindowTime = Time.time;
            m_BreakWindowDuration = (attack as JetAttack).m_BreakWindowTime;
            m_InAttackBreakWindow = true;
            m_Jeting = false;
        }
        else if (attack.GetType() == typeof(WaveAttack))
        {
            m_AttackBreakWindowTime = Time.time;
            m_BreakWindowDuration = (attack as WaveAttack).m_BreakWindowTime;
            m_InAttackBreakWindow = true;
        }
        else if (attack.GetType() == typeof(WhirlAttack))
        {
            m_Whirling = false;
        }
        else if (attack.GetType() == typeof(MadAttack))
        {
            m_Mading = false;
        }
        else if (attack.GetType() == typeof(ShadowAttack))
        {
            m_Shadowing = false;
            m_TrailEffect.SetActive(true);
        }

        base.OnSkillEnd(attack);
    }

    public override DamageResult OnGetAttack(BaseAttack attack)
    {
        // During a time freeze or revive, damage is skipped completely.
        if (m_TimeFreezeInst != null)
            return DamageResult.Default;

        DamageResult result = base.OnGetAttack(attack);
        if (result)
        {
            if (IxvaZo.SystemSetting.Ins.Vibration)
            {
                Invoke("Vibrate", 0.2f);

            }

            if (attack.m_SlowingDistance > 0f)
            {
                // Shifts the pull target left so AutoRecoverPos drags the character back. The
                // later reset returns it to m_SpawnPos rather than adding the distance back.
                m_TargetPos.x -= attack.m_SlowingDistance;
                Invoke("ResetTargetPos", attack.m_SlowingTime);
            }

            if (attack.m_ChenMo.m_ChenMoLuoLian && attack.m_ChenMo.m_ChenMoDuration > 0)
            {
                SuoLianAI suolian = PoolSpawner.Spawn(attack.m_ChenMo.m_ChenMoLuoLian, this.transform).GetComponent<SuoLianAI>();
                // Point up and to the left of the center by a quarter of the body's size. For
                // example, bounds of 1 by 2 give x - 0.25 and y + 0.5.
                Vector3 hitPoint = new Vector3(transform.position.x - fastbody.bounds.extents.x / 2, transform.position.y + fastbody.bounds.extents.y / 2, transform.position.z);
                suolian.setChanRao(hitPoint, attack.m_ChenMo.m_removeCheMoStateTouchCount);
                
                m_ChenMoDuration = attack.m_ChenMo.m_ChenMoDuration;
                m_ChenMoDurationEndTime = Time.time + m_ChenMoDuration;
                Poolable _child = suolian.gameObject.GetComponent<Poolable>();
                // The chain despawns itself when the silence ends, matching the end time checked
                // in OnUpdate.
                _child.m_AutoDestroyTime = m_ChenMoDuration;
                _child.m_AutoDestroy = true;

                (UIInterface.Instance as ControlUIManager).setCDBtnControlEnable(false);
            }

            // A kill skips the wound shake because SetDead plays the death shake instead.
            if (result.type != DamageResultType.eKill)
                RootCamera.Instance().Shake(m_WoundCameraShake.x, m_WoundCameraShake.y, m_WoundCameraShake.z);
            m_ScreenWound.PlayWound(m_BattleData.LifeCur, m_BattleData.LifeMax);
        }

        return result;
    }

    public override bool IsImmuneAttack(BaseAttack attack)
    {
        // No damage lands during a time freeze or any of the five movement skills.
        if (m_TimeFreezeInst != null || // Time freeze
            m_Dashing || m_Jeting || m_Whirling || m_Mading || m_Shadowing)
            return true;

        return base.IsImmuneAttack(attack);
    }

    void Vibrate()
    {
        Handheld.Vibrate();
    }

    void UpdatePhysics()
    {
        if (!m_NoGravity)
        {
            // Velocity is updated before position each frame, and gravity keeps accumulating until
            // a ground hit or the road fix sets y velocity to zero.
            m_Velocity += FastPhysics.Instance.gravity * Time.deltaTime;
        }

        Vector2 deltaPosition = m_Velocity * Time.deltaTime;
        fastbody.position += deltaPosition;

        // Test ground (bottom of bounding)
        Bounds bounds = fastbody.bounds;
        // The ray starts at the top of the bounds and is as long as the body's height, so a hit
        // shorter than that means the feet are inside the ground.
        float distance = bounds.size.y;
        Vector2 start = bounds.center + Vector3.up * bounds.extents.y;
        Vector2 direction = -Vector2.up;

        FastPhysics.RaycastHit hit = FastPhysics.Instance.Raycast(start, direction, distance, m_GroundCheckLayer);
        if (hit)
        {
            // Lifts the body so its bottom sits on the hit point. For example, height 2 and a hit
            // at 1.7 move it up 0.3.
            float downDistance = distance - hit.distance;
            fastbody.position += new Vector2(0, downDistance);
            m_Velocity.y = 0;
        }
        else if (fastbody.bounds.min.y < SceneManager.Instance.m_SceneLevel.RoadHeight - 0.1)
        {
            Debuger.Log("fix knight drop down the screen bug. nowMinY = " + fastbody.bounds.min.y);

            // Equals up times (road height - min y), which is positive here. For example, min y
            // -0.5 and road 0 lift the body 0.5.
            Vector2 downDeltaPosition = -Vector2.up * (fastbody.bounds.min.y - SceneManager.Instance.m_SceneLevel.RoadHeight);
            fastbody.position += downDeltaPosition;
            m_Velocity.y = 0;
        }
    }

    void UpdateJumpState()
    {
        switch (m_JumpState)
        {
            case JumpState.eFirstJump:
                // The jump effect spawns once, on the first frame the character leaves the ground;
                // landing is not checked until the next state.
                if (!m_Grounded)
                {
                    m_JumpState = JumpState.eFirstJumpOffGround;
                    PoolSpawner.Spawn(m_JumpEffect.gameObject, transform.position, transform.rotation);
                }
                UpdateJumpVelocity(m_JumpCurve, m_JumpCurveScale);
                break;
            case JumpState.eFirstJumpOffGround:
                if (m_Grounded)
                {
                    m_JumpState = JumpState.eOnGround;
                    // Gravity turns back on when the character lands, since DoJump switched it
                    // off.
                    m_NoGravity = false;
                    PoolSpawner.Spawn(m_JumpOnGroundEffect.gameObject, transform.position, transform.rotation);
                }
                else
                {
                    UpdateJumpVelocity(m_JumpCurve, m_JumpCurveScale);
                }
                break;
            case JumpState.eSecondJump:
                if (m_Grounded)
                {
                    m_JumpState = JumpState.eOnGround;
                    m_NoGravity = false;
                    PoolSpawner.Spawn(m_JumpOnGroundEffect.gameObject, transform.position, transform.rotation);
                }
                else
                {
                    UpdateJumpVelocity(m_SecondJumpCurve, m_SecondJumpCurveScale);
                }
                break;
        }
    }

    void UpdateJumpVelocity(AnimationCurve curve, float scale)
    {
        // For the first 0.5 s the curve sets vertical velocity directly. After that, gravity stays
        // off only during a break combo, which keeps the character hanging in the air.
        float deltaTime = Time.time - m_JumpTime;
        if (deltaTime > 0.5f)
        {
            if (InBreakCombo())
            {
                m_NoGravity = true;
            }
            else
            {
                m_NoGravity = false;
            }
        }
        else
        {
            // For example, a curve value of 0.8 and scale 7 give an upward velocity of 5.6.
            float velocity = curve.Evaluate(Time.time - m_JumpTime) * scale;

            // In a break combo, downward curve values are ignored so the character does not sink
            // while attacking.
            if (velocity >= 0 || !InBreakCombo())
            {
                m_Velocity = new Vector2(m_Velocity.x, velocity); 
            }
        }
    }

    public void DoJump(bool triggerAnimation = true)
    {
        if (!IsAlived() || m_TimeFreezeInst != null)
            return;

        switch (m_JumpState)
        {
            case JumpState.eOnGround:
                if (triggerAnimation)
                    animator.SetTrigger("Jump");
                m_NoGravity = true;
                m_JumpTime = Time.time;
                m_JumpState = JumpState.eFirstJump;
                SoundManager.PlayOnce(m_SoundFX.FirstJump);
                break;
            case JumpState.eFirstJumpOffGround:
                // The second jump is accepted only after the first has left the ground, and a
                // press during eFirstJump or eSecondJump does nothing.
                if (m_Jeting)   // Disable Second Jump while Jeting
                    break;

                float deltaHeight = fastbody.position.y - SceneManager.Instance.m_SceneLevel.RoadHeight;
                // Requires the body to be more than 0.8 above the road height.
                if (deltaHeight > 0.8f)
                {
                    if (triggerAnimation)
                        animator.SetTrigger("DoubleJump");
                    m_NoGravity = true;
                    m_JumpTime = Time.time;
                    m_JumpState = JumpState.eSecondJump;
                    m_ThornAttack.Disable(0.8f);
                    SoundManager.PlayOnce(m_SoundFX.SecondJump);
                    PoolSpawner.Spawn(m_SecondJumpEffect.gameObject, transform.position, transform.rotation);
                }
                break;
        }
    }

    public void DoSkill(int id)
    {
        if (!IsAlived() || m_TimeFreezeInst != null)
        return;
        
        // A normal attack keeps the id of the running short combo; otherwise it becomes the break
        // attack (id 3) if the break trigger allows it.
        if (id == 0) // This is normal attack
        {
            if (InShortCombo())
            {
                id = m_ShortCombo.AttackID;
            }
            else if (m_BreakTrigger.CanTriggerBreak())
            {
                SceneManager.Instance.m_BreakAttackCount++;
                id = 3;
            }
        }

        if (id == 0 || id == 3)
        {
            // Post-increment compares the old Ticket value. The first tap moves -1 to 0 and starts
            // the attack; a tap during the swing moves 0 to 1 and returns, buffering a press that
            // OnComboCheck uses.
            if (m_ShortCombo.Ticket++ >= 0)
                return;
        }
        else
        {
            // Any other skill cancels the short combo.
            ResetShortCombo();
        }

        if (id == 3) m_BreakAttackStarted = true;

        BaseAttack skill = m_Attacks[id];
        m_CoolDownTable.Trigger(id);
        animator.SetTrigger(skill.m_AnimationTrigger);
        // Clears queued jump triggers so a jump pressed just before the attack does not play after
        // it.
        animator.ResetTrigger("Jump");
        animator.ResetTrigger("DoubleJump");
        m_ShortCombo.AttackID = id;
        m_ComboCheckFailedID = -1;
        // Called with the skill prefab, so the state flags are set before OnAttack actually casts
        // the attack.
        OnSkillStart(skill);

        if (skill.m_TimeFreeze != null)
        {
            m_TimeFreezeInst = PoolSpawner.Spawn(skill.m_TimeFreeze.gameObject).GetComponent<TimeFreeze>();
            m_TimeFreezeInst.OnInvoke = StopZapEffect;

            m_DashCameraAnimInst = PoolSpawner.Spawn(m_DashCameraAnim);
            // Clearing slot 2 makes the dash camera check in OnUpdate wait for the dash that
            // OnAttack will cast.
            m_CurrentAttacks[2] = null;
            StartZapEffect();
            m_TrailPS.Stop();
            SoundManager.PlayOnce(m_SoundFX.Prepare);
            // The animator and this object run on unscaled time while the freeze holds the world;
            // OnAttack with id 2 switches them back.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            unscaleTime.Enable(true);
            UIInterface.Instance.EnableGameUI(false);
        }

        if (skill.GetType() == typeof(DashAttack) && m_WoundBlood != null)
            m_WoundBlood.Stop();

        m_ThornAttack.Disable(skill.GetThornCoolDownTime());
        SceneManager.Instance.StopAllSlowMotion();
    }

    public override void OnAttack(AnimationEvent e)
    {
        // An event for id 2 marks the end of the freeze set-up: the trail, scaled time and the
        // game UI return.
        if (e.intParameter == 2 && m_TimeFreezeInst != null)
        {
            m_TrailPS.Play();
            unscaleTime.Enable(false);
            animator.updateMode = AnimatorUpdateMode.Normal;
            UIInterface.Instance.EnableGameUI(true);
        }

        // Break attack events are ignored when no break attack was started, for example after its
        // combo check failed.
        if (e.intParameter == 3 && !m_BreakAttackStarted)
        {
            base.OnAttack(e);
            return;
        }
        
        if (IsAlived() && m_ComboCheckFailedID != e.intParameter)
        {
            // The event's int parameter is the attack id and its float parameter is the damage
            // delay.
            SweepAttack attack = CastSkill(e.intParameter) as SweepAttack;
            m_CurrentAttacks[e.intParameter] = attack;
            
            attack.SetCurrentCombo(m_ShortCombo.Count);
            attack.SetDamageDelay(e.floatParameter);
            m_ThornAttack.Disable(attack.GetThornCoolDownTime());

            if (e.intParameter == 2)
            {
                DashAttack dashAttack = attack as DashAttack;
                // Replaces the dash's own duration with m_DashDurationTime.
                dashAttack.m_DurationTime = m_DashDurationTime;
            }

            if (attack is MadAttack || attack is ShadowAttack)
                attack.SetCurrentCombo(int.Parse(e.stringParameter));
        }

        base.OnAttack(e);
    }

    public override void OnComboCheck(AnimationEvent e)
    {
        int id = e.intParameter;

        if (m_CurrentAttacks[id] != null)
        {
            // The combo ends if the character is dead, no press was buffered, a dash is running,
            // the attack is at its last step, or a break attack has no living target.
            if (!IsAlived() || m_ShortCombo.Ticket <= 0 || m_Dashing || m_CurrentAttacks[id].IsLastCombo() ||
                (id == 3 && !m_BreakTrigger.IsAnyTargetAlived()))
            {
                if (id == 3)
                    m_BreakAttackStarted = false;

                m_ComboCheckFailedID = id;
                m_CurrentAttacks[id].NotifyComboAttackEnd();
                // AttackEnd of Count + 1 tells the animator which combo step to leave from.
                animator.SetInteger("AttackEnd", m_ShortCombo.Count + 1);
                ResetShortCombo();
            }
            else
            {
                // Advances one step and spends the buffered press.
                m_ShortCombo.Count++;
                m_ShortCombo.Ticket--;
            }
        }
        else
        {
            animator.SetInteger("AttackEnd", m_ShortCombo.Count + 1);
            ResetShortCombo();
        }

        base.OnComboCheck(e);
    }

    public override void OnSlowMotion(AnimationEvent e)
    {
        if (IsAlived() && m_CurrentAttacks[e.intParameter] != null)
        {
            m_CurrentAttacks[e.intParameter].TriggerSlowMotion();
        }

        base.OnSlowMotion(e);
    }

    public override void OnSound(AnimationEvent e)
    {
        // Footstep sounds play only for run events while grounded and not paused.
        if (!SceneManager.Instance.m_Pause && IsGrounded() && e.stringParameter.Equals("run"))
        {
            SoundManager.PlayOnce(m_SoundFX.Run);
        }

        base.OnSound(e);
    }

    void ResetShortCombo()
    {
        m_ShortCombo.Count = 0;
        // -1 is the idle value that InShortCombo and DoSkill test for.
        m_ShortCombo.Ticket = -1;
        m_ShortCombo.AttackID = 0;
    }

    void ResetLongCombo()
    {
        // Fades the tips only when a combo existed, so the per-frame call from OnUpdate does
        // nothing once the combo is reset.
        if (m_LongCombo.HitCount != 0)
        {
            m_LongCombo.HitCount = 0;
            m_ComboTips.Fade();
        }
    }

    public bool IsThornEnabled()
    {
        return m_ThornAttack.IsEnabled();
    }

    public override void IncrementComboHit(int count)
    {
        // Counts of zero or less neither add hits nor refresh the combo timer.
        if (count > 0)
        {
            m_LongCombo.HitCount += count;
            m_LongCombo.LastHitTime = Time.time;

            m_ComboTips.SetCombo(m_LongCombo.HitCount);
        }
    }

    public bool InShortCombo()
    {
        return m_ShortCombo.Count > 0 || m_ShortCombo.Ticket > -1;
    }

    public bool InBreakCombo()
    {
        // Attack id 3 is the break attack.
        return InShortCombo() && m_ShortCombo.AttackID == 3;
    }

    public void IncreaseAngle(float angle)
    {
        // Power is capped at PowerMax and does not grow while dead or dashing. For example, 90
        // plus 20 with a maximum of 100 gives 100.
        if (IsAlived() && !m_Dashing)
            m_BattleData.PowerCur = Mathf.Min(m_BattleData.PowerCur + angle, m_BattleData.PowerMax);
    }

    /// <summary>
    /// Brings back every per-life field. lifePercent scales the maximum life, so 0.5 restarts at
    /// half life.
    /// </summary>
    public void ResetAlive(bool forceEntrance = false, float lifePercent = 1.0f)
    {
        m_TrailPS.Initialize(m_TrailEffect, true);
        m_TrailPS.Play();

        m_Dashing = false;
        m_Jeting = false;
        m_Whirling = false;
        m_Mading = false;
        m_Shadowing = false;
        m_BreakAttackStarted = false;

        m_CanAutoAdaptSpeed = true;
        m_AutoAdaptedGlobalSpeed = false;
        m_HasDeadSkillBuffProp = false;

        m_CasterState = CasterState.Normal;
        // Spawns at x -2, after which AutoRecoverPos pulls the character toward m_SpawnPos.x.
        transform.position = new Vector3(-2, m_SpawnPos.y, transform.position.z);
        transform.rotation = Quaternion.identity;
        m_BattleData.LifeCur = m_BattleData.LifeMax * lifePercent;
        m_BattleData.PowerCur = 0;
        m_NoGravity = false;
        m_Velocity = Vector2.zero;
        fastbody.Kinematic = true;
        m_TargetPos = m_SpawnPos;
        m_FrontBlocked = 0;
        
        m_LifeTime = 0;
        
        m_DashCameraAnimInst = null;
        m_InAttackBreakWindow = false;

        m_JumpState = JumpState.eOnGround;

        m_ThornAttack.Enable();
        m_CoolDownTable.Reset();

        // Re-enables the buttons only if a silence was still disabling them.
        if (m_ChenMoDuration > 0)
            (UIInterface.Instance as ControlUIManager).setCDBtnControlEnable(true);
        m_ChenMoDuration = m_ChenMoDurationEndTime = 0f;

        ResetShortCombo();
        ResetLongCombo();

        SnapToGround();

        UIInterface.Instance.EnableGameUI(true);
        SceneManager.Instance.EnableSlowMotion(true);

        if (!m_FirstRespawned || forceEntrance)
        {
            animator.SetBool("Entrance", true);
            // Keeps the thorn attack off during the 2.5 s entrance.
            m_ThornAttack.Disable(2.5f);
            m_FirstRespawned = true;

            if (!SceneManager.Instance.Pause)
                SoundManager.PlayOnce(m_SoundFX.Entrance);
        }
        else
        {
            animator.SetBool("Entrance", false);
        }

        animator.SetTrigger("Respawn");
    }

    public void DashNow(float duration = 2.0f)
    {
        // Restarts the dash, keeping the longer of the requested and remaining times. For example,
        // 1.2 s left with 2 requested gives 2, while 3 s left gives 3.
        float left = 0;
        DashAttack dashAttack = m_CurrentAttacks[2] as DashAttack;
        if (m_Dashing && dashAttack != null)
        {
            left = dashAttack.RemainedTime();
            PoolSpawner.DeSpawn(dashAttack.gameObject);        
        }

        dashAttack = CastSkill(2) as DashAttack;
        dashAttack.m_DurationTime = Mathf.Max(duration, left);
        m_ThornAttack.Disable(dashAttack.GetThornCoolDownTime());

        m_CurrentAttacks[2] = dashAttack;
    }

    public void JetNow()
    {
        JetAttack jetAttack = m_CurrentAttacks[1] as JetAttack;
        // Despawns a running jet before casting a new one into slot 1.
        if (m_Jeting && jetAttack != null)
        {
            PoolSpawner.DeSpawn(jetAttack.gameObject);
        }

        jetAttack = CastSkill(1) as JetAttack;
        m_ThornAttack.Disable(jetAttack.GetThornCoolDownTime());

        m_CurrentAttacks[1] = jetAttack;
    }

    public void ResetTargetPos()
    {
        m_TargetPos = m_SpawnPos;
    }

    void DeadTest()
    {
        if (m_LifeTime > 2.0f)
        {
            if (transform.position.x < m_DeadLine.x || transform.position.y < m_DeadLine.y)
            {
                // Dashes and time freezes may pass below the dead line; the prop handling matches
                // OnDie but uses no death animation and m_DeadGameOverDelay2.
                if (!m_Dashing && m_TimeFreezeInst == null)
                {
                    if (m_HasDeadSkillBuffProp)
                    {
                        this.m_BattleData.LifeCur = 1;
                    }
                    else
                    {
                        CheckDeadSkillBuffProp();
                        if (!m_HasDeadSkillBuffProp)
                        {
                            SetDead(m_DeadGameOverDelay2);
                        }
                        else
                        {
                            this.m_BattleData.LifeCur = 1;
                        }
                    }            
                }
            }
        }
    }

    void SetDead(float delay, bool playAnim = false)
    {
        // Runs once per death because the state check guards against a second call.
        if (m_CasterState != CasterState.Dead)
        {
            SceneManager.Instance.m_GlobalSpeed = m_DeadGlobalSpeed;
            ++m_DeadCount;

            m_BattleData.LifeCur = 0;
            m_BattleData.PowerCur = 0;
            m_CasterState = CasterState.Dead;
            // Disables the thorn attack for good; ResetAlive enables it again.
            m_ThornAttack.Disable(10000);
            m_NoGravity = false;
            if (playAnim)
                animator.SetTrigger("Dead");
            if (m_TimeFreezeInst != null)
            {
                PoolSpawner.DeSpawn(m_TimeFreezeInst.gameObject);
                m_TimeFreezeInst = null;
            }
            SoundManager.PlayOnce(m_SoundFX.Die);
            RootCamera.Instance().Shake(m_DeadCameraShake.x, m_DeadCameraShake.y, m_DeadCameraShake.z);
            UIInterface.Instance.EnableGameUI(false);

            // A pending revive replaces the game-over window.
            if (!ReviveTest(delay))
            {
                
                Invoke("ShowGameOverWindow", delay);
            }
        }
    }

    void ShowGameOverWindow()
    {
        UIInterface.Instance.ShowGameOverWindow();
    }

    void AutoRecoverPos()
    {
        if (StoryManager.Instance.m_ActiveStory != null &&
            StoryManager.Instance.m_ActiveStory.m_IsAnimatingCharacterPos)
            return;

        // Skipped while dead, while auto-adapt is off, or during jet, mad and shadow skills.
        if (IsAlived() && m_CanAutoAdaptSpeed && !m_Jeting && !m_Mading && !m_Shadowing)
        {
            Vector3 target = m_TargetPos;
            bool blocked = IsFrontBlocked();
            if (blocked && !m_Whirling)
            {
                // m_FrontBlocked is zero or negative, so the target sits at or behind the current
                // x and the character backs away from the obstacle; whirling keeps its normal
                // target.
                target.x = Mathf.Min(m_SpawnPos.x, transform.position.x + m_FrontBlocked);
            }

            float deltaX = target.x - transform.position.x;
            if (Mathf.Abs(deltaX) > 0.01f)
            {
                float coff = 0;
                if (blocked)
                {
                    coff = 15;
                }
                else if (deltaX < 0)
                {
                    coff = m_AutoRecoverSpeedFactor.y;
                }
                else
                {
                    coff = m_AutoRecoverSpeedFactor.x;
                }
                // Moves a fraction of the remaining gap each frame. For example, a gap of 1, a
                // frame of 0.02 s and a factor of 2.5 move it 0.05.
                fastbody.position += new Vector2(deltaX * Time.deltaTime * coff, 0);
            }
        }
    }

    void AutoAdaptSceneGlobalSpeed()
    {
        if (StoryManager.Instance.m_ActiveStory != null &&
            StoryManager.Instance.m_ActiveStory.m_IsAnimatingCharacterPos)
            return;

        float deltaX = m_SpawnPos.x - transform.position.x;
        if (IsAlived() && m_CanAutoAdaptSpeed && !IsPushing())
        {
            if (deltaX < -0.001f)
            {
                // Speeds the scene up while the character is ahead of home. For example, 0.5 ahead
                // with factor 6 gives 1 + 0.5 × 6 × 0.2 = 1.6.
                SceneManager.Instance.m_GlobalSpeed = 1.0f - deltaX * m_AutoRecoverSpeedFactor.y * 0.2f;
                m_AutoAdaptedGlobalSpeed = true;
            }
            else if (m_AutoAdaptedGlobalSpeed)
            {
                SceneManager.Instance.m_GlobalSpeed = 1;
                m_AutoAdaptedGlobalSpeed = false;
            }
        }
    }

    void DeadMove()
    {
        if (!IsAlived())
        {
            // A dead body drifts left by the ground layer's per-frame shift, so it scrolls away
            // with the ground.
            float deltaDistance = Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed());
            fastbody.position -= new Vector2(deltaDistance, 0);
        }
    }

    void UpdateFrontBlock()
    {
        Vector3 start = m_GroundCheck.position;
        // Casts the ray 0.2 above the ground-check point, in the facing direction.
        start.y += 0.2f;

        FastPhysics.RaycastHit hit = FastPhysics.Instance.Raycast(start, Vector2.right * (float)m_FaceDirection, m_FrontCheckDistance, m_FrontCheckLayer);
        if (hit)
        {
            m_FrontBlocked = hit.distance - m_FrontCheckDistance;
        }
        else
        {
            m_FrontBlocked = 0;
        }
    }

    void CheckDeadSkillBuffProp()
    {
        m_HasDeadSkillBuffProp = false;

        PropBuffItem item = null;
        // Drains every dead-use prop from the container and applies each as a buff; the flag is
        // set if any one of them is exactly a SkillBuff.
        while((item = RootScene.PropBuffItemContainer.ExtracBuffProp(PropBuffUseType.eDead)) != null)
        {
            if (item.Buff.GetType() == typeof(SkillBuff))
            {
                m_HasDeadSkillBuffProp = true;
            }

            m_BuffPool.NewBuff(item.Buff, item.Buff.name);
        }
    }

    float GetAnimMoveSpeed()
    {
        // The animation plays at double speed while dashing.
        return IsDashing() ? 2.0f : 1.0f;
    }

    bool IsFrontBlocked()
    {
        // An exact zero test works because UpdateFrontBlock assigns the literal 0 when nothing is
        // hit.
        return !(m_FrontBlocked == 0);
    }

    void StartZapEffect()
    {
        m_ZapEffect.SetActive(true);
        // Stopping before playing restarts the particles from the beginning.
        m_ZapPS.Stop();
        m_ZapPS.Play();
    }

    void StopZapEffect()
    {
        // Callback from the TimeFreeze effect; clearing m_TimeFreezeInst restores input and
        // damage.
        PoolSpawner.DeSpawn(m_TimeFreezeInst.gameObject);
        m_TimeFreezeInst = null;
        m_ZapEffect.SetActive(false);
    }

    public float GetPushPoistion(bool isRaging)
    {
        // In a break combo the push line is the break trigger's right edge minus 0.2, unless
        // raging.
        if (!isRaging && InBreakCombo())
            return m_BreakTrigger.bounds.max.x - 0.2f;

        if (m_Jeting || m_Mading || m_Shadowing)
            return transform.position.x + m_ThornAttack.m_AttackArea.max.x - 0.2f + m_ExtraJetingPushDistance;
        else if (m_Whirling)
            return transform.position.x + m_ThornAttack.m_AttackArea.max.x - 0.2f + m_ExtraWhirlingPushDistance;
        else if (m_Dashing)
        {
            // Uses the nearer of the current x and the target x, so being pushed ahead of the
            // target does not move the line. For example, x 3, target 2.8 and area max 1.5 give
            // 4.1 before the dash extra is added.
            float forwardX = Mathf.Min(transform.position.x, m_TargetPos.x);
            return forwardX + m_ThornAttack.m_AttackArea.max.x - 0.2f + m_ExtraDashingPushDistance;
        }

        float x = Mathf.Min(transform.position.x, m_TargetPos.x);
        return x + m_ThornAttack.m_AttackArea.max.x - 0.2f;
    }

    public void ReserveSkills()
    {
        for (int i = 0; i < m_Skills.Count; ++i)
        {
            PoolSpawner.AddReserve(m_Skills[i], 0);
        }
    }

    // Ignore IsAlived
    public void TryTriggerAttack(BaseAttack triggerAttack, Vector3 hit_pos, float minInterval, float probability, float damageRatio)
    {
        // The interval only restarts on a successful roll, so a failed roll can be retried on the
        // next call.
        if (Time.time - m_LastTriggerAttackTime < minInterval)
            return;

        if (Random.Range(0.0f, 1.0f) < probability)
        {
            GameObject go = PoolSpawner.Spawn(triggerAttack.gameObject, hit_pos, Quaternion.identity);
            BaseAttack attackIns = go.GetComponentInChildren<BaseAttack>();
            // The spawned attack deals damage scaled by damageRatio, with this character as its
            // caster.
            attackIns.m_RatioDamage = damageRatio;
            attackIns.m_Caster = this;

            m_LastTriggerAttackTime = Time.time;
        }
    }

    public bool IsDashing()
    {
        return m_Dashing;
    }

    public bool IsJeting()
    {
        return m_Jeting;
    }

    public bool IsPushing()
    {
        return m_Dashing || m_Jeting || m_Mading || m_Shadowing;
    }

    public bool IsAttackBreakWindow()
    {
        // True for the whole of a jet and for the window after a jet or wave ends.
        return m_Jeting || m_InAttackBreakWindow;
    }

    public int GetDeadCount()
    {
        return m_DeadCount;
    }

    public JumpState GetJumpState()
    {
        return m_JumpState;
    }

    public float AICoff { get; set; }
}
