/*
 * Drives a walking, pushable enemy unit through a small state machine (move, attack, pushed back,
 * stunned, whirled, waved, shocked). OnThink decides state changes and the walking speed, OnMove
 * applies movement for the current state and feeds the animator, and OnGetAttack reacts to each
 * hit by its exact attack type with pushback, stun or a capture state that OnAttackEnd or
 * OnComboAttackEnd later releases with a randomized velocity. Timing throughout compares Time.time
 * with stored stamps. An optional countdown starts once the unit passes its entrance position.
 * When it finishes and the unit reaches a set x, a speech plays, and from then on IsRaging is
 * true, buffs are added and the unit may grow.
 */
using UnityEngine;
using UnityEngine.Sprites;
using System;
using System.Collections.Generic;

public class SimpleAI : BaseAI
{
    /// <summary>
    /// Threshold against the smallest cooldown among in-range skills: below it a moving unit starts
    /// counting toward an attack, above it an attacking unit goes back to moving.
    /// </summary>
    public float m_WaitCastSkillTime = 2f;
    /// <summary>
    /// Pushback speeds are scaled by a random factor between 1 minus this value and 1; with 0.3 the
    /// unit gets 70% to 100% of the attack's push speed.
    /// </summary>
    public float m_PushbackRandomness = 0.3f;
    /// <summary>
    /// Combined once in OnStart with a random amount between 0 and m_GetPushedOffsetRand into
    /// m_GetPushedOffsetInternel, the gap AdjustPos keeps from the player's push position.
    /// </summary>
    public float m_GetPushedOffset = 0f;

    public float m_GetPushedOffsetRand = 0.5f;
    /// <summary>
    /// Seconds a skill must stay near-ready, counted from the first time it was, before the unit
    /// switches to attacking.
    /// </summary>
    public float m_FirstAttackWaitTime = 2f;
    /// <summary>
    /// After DoSkill or the setAttacking animation event, m_Attacking stays true this long; during
    /// that window SweepAttack hits play no hit animation and cause no pushback.
    /// </summary>
    public float m_AttackProtectTime = 0.5f;

    /// <summary>
    /// When false, Stun does nothing, so hits and attack ends never enter eGetStunned.
    /// </summary>
    public bool m_CanBeStunned = true;
    /// <summary>
    /// When false, a whirl only pulls the unit sideways toward the whirl centre instead of lifting
    /// and circling it.
    /// </summary>
    public bool m_CanBeWhirledUp = true;
    public bool m_CanBePushedBackBySweep = true;
    public bool m_CanBePushedBackByBreak = true;
    public bool m_CanBePushedBackByDash = true;
    public bool m_CanBePushedBackByDummy = true;

    //StunSupport
    public GameObject m_StunnedEffect = null;
    /// <summary>
    /// Played through m_ShieldEffectPS while the unit moves backwards in a Move-tagged state or is
    /// in a GetPushed state, unless it is being dashed.
    /// </summary>
    public GameObject m_ShieldEffect = null;
    public AudioItem m_ShieldSound;
    public AudioItem m_GetHitSound;
    /// <summary>
    /// While dead, OnMove holds back base movement until this many seconds have passed since death;
    /// any positive value also switches the out-of-world test to Utilities.OutofWorld.
    /// </summary>
    public float m_DieAnimationTime = 0f;
    /// <summary>
    /// When set, death hides m_MainBody instead of firing the Die animation trigger.
    /// </summary>
    public bool m_DieHideMainBody = false;
    public bool m_CanAttackWhenThorn = false;
    /// <summary>
    /// One entry is picked at random per unit: Clip replaces the "run" override clip, MoveSpeed
    /// replaces m_MoveSpeed and PlaySpeed scales the animator's Speed parameter.
    /// </summary>
    [Serializable] public struct WalkAnimationItem
    {
        public AnimationClip Clip;
        public float MoveSpeed;
        public float PlaySpeed;
    }
    public List<WalkAnimationItem> m_WalkAnimations = new List<WalkAnimationItem>();

    //CountDownSupport
    [Serializable]
    public class CountDownSpeech
    {
        public string text;
        public float time;
        public float postion = 8f;
    }
    public bool m_CanCountDown = false;
    /// <summary>
    /// Seconds from the countdown start (crossing m_EntrancePosition) until it counts as completed.
    /// </summary>
    public float m_CountDown = 60f;
    /// <summary>
    /// Amount added to every scale axis over 1.5 seconds when the speech plays; values at or below
    /// 0.000001 skip the scaling.
    /// </summary>
    public float m_CountDownScaleRate = 0f;
    /// <summary>
    /// Applied to the wound blood display every frame while IsRaging is true.
    /// </summary>
    public Color m_CountDownScaleColor = Color.red;

    /// <summary>
    /// Each buff here is added to the unit's buff pool, under the buff's own name, when the
    /// countdown speech plays.
    /// </summary>
    public List<BaseBuff> m_CountDownBuffs = new List<BaseBuff>();
    public CountDownSpeech m_CountDownSpeech = null;

    protected enum State
    {
        eMove = 0,
        eAttacking,
        eGetPushingBack,
        eGetStunned,
        eGetWhirling,
        eGetWaving,
        eGetShocking
    }

    protected State m_State;

    /// <summary>
    /// Held while a thorn attack has this unit as a target; it blocks casting unless
    /// m_CanAttackWhenThorn is set and drives the GetPushed animator flag. OnThink clears it once
    /// the thorn no longer targets this unit.
    /// </summary>
    protected ThornAttack m_ThornAttack = null;
    protected BreakAttack m_BreakAttack = null;
    protected WhirlAttack m_WhirlAttack = null;
    protected WaveAttack m_WaveAttack = null;
    protected ShockAttack m_ShockAttack = null;

    /// <summary>
    /// -1 means no skill is pending; DoSkill stores the chosen index so the OnAttack animation
    /// event knows which skill to cast.
    /// </summary>
    protected int m_CurrentSkillID;
    protected bool m_BeBreakAttacking;
    protected bool m_BeJetAttacking;
    protected bool m_BeDashAttacking;
    protected float m_DieTime;

    /// <summary>
    /// Negative means not yet captured, so the rigid body's gravity scale is read only on the first
    /// OnStart and later OnStart calls keep that value.
    /// </summary>
    private float m_OriginalGravityScale = -1f;
    private float m_GetPushedOffsetInternel = 0f;
    /// <summary>
    /// -1 until a skill first comes near-ready; after that it is only reset by OnStart.
    /// </summary>
    private float m_FirstTargetInRangeTime = 0f;
    private float m_BeBreakAttackTime;
    private float m_SmoothAnimSpeed;

    private float m_StunnedStartTime;
    private float m_StunnedDurationTime;

    private float m_WhirlingTime;
    private float m_WhirlingHeight;

    /// <summary>
    /// Target x set by AdjustPos on each call; PushBack damps its push by how far the unit stands
    /// right of it.
    /// </summary>
    private float m_GetPushedPosition = 0;

    private PSController m_ShieldEffectPS = new PSController();

    /// <summary>
    /// Index into m_WalkAnimations chosen by RandomWalkAnimation, 0 when the list is empty.
    /// </summary>
    private int m_WalkAnimationID;  
    private int m_AnimUpdateID;
    private bool m_AnimUpdated;

    private bool m_Attacking;
    private float m_AttackTime;

    protected bool m_CountDownStarted;
    protected bool m_CountDownCompleted;
    protected float m_CountDownStartTime;

    protected bool m_CountDownSpeechPlayed;
    protected bool m_CountDownSpeeching;
    protected float m_CountDownSpeechStartTime;

    protected Animator animator;

    override protected void OnAwake()
    {
        animator = GetComponentInChildren<Animator>();
        // Integer Random.Range excludes the maximum, so this is 1 to 29; OnUpdate waits for a
        // frame number divisible by it, spreading the walk-animation setup of different units over
        // different frames.
        m_AnimUpdateID = UnityEngine.Random.Range(1, 30);
        // Must run before anything sets override clips, because RandomWalkAnimation casts the
        // animator's controller to the per-instance copy made here.
        AdjustAnimatorController();
        base.OnAwake();
    }

    override protected void OnStart()
    {
        base.OnStart();
        m_State = State.eMove;
        m_ThornAttack = null;
        m_BreakAttack = null;
        m_WhirlAttack = null;
        m_WaveAttack = null;
        m_ShockAttack = null;
        m_CurrentSkillID = -1;
        m_BeBreakAttackTime = 0;
        m_StunnedStartTime = 0;
        m_StunnedDurationTime = 0;
        m_WhirlingTime = 0;
        m_WhirlingHeight = 0;
        m_BeBreakAttacking = false;
        m_BeJetAttacking = false;
        m_BeDashAttacking = false;
        m_AnimUpdated = false;
        m_Attacking = false;
        m_AttackTime = 0f;
        m_SmoothAnimSpeed = 0f;
        m_FirstTargetInRangeTime = -1f;

        // Fixed for this spawn; example: offset 0 and rand 0.5 give a gap between 0 and 0.5.
        m_GetPushedOffsetInternel = m_GetPushedOffset + UnityEngine.Random.Range(0, m_GetPushedOffsetRand);

        m_CountDownStarted = false;
        m_CountDownCompleted = false;
        m_CountDownSpeechPlayed = false;
        m_CountDownSpeeching = false;

        if (m_OriginalGravityScale < 0)
        {
            m_OriginalGravityScale = fastbody.gravityScale;            
        }

        if (m_MainBody != null)
            m_MainBody.SetActive(true);

        if (m_StunnedEffect != null)
            m_StunnedEffect.SetActive(false);

        // Uses the shield effect object given in the inspector; the particle controller is reused
        // across spawns.
        m_ShieldEffectPS.Initialize(m_ShieldEffect, true);

        UIInterface.Instance.ShowMobBlood(this);
    }

    override protected void OnFirstUpdate()
    {
        // Counts first updates; OnDeSpawn counts the matching despawns.
        SceneManager.Instance.m_SimpleAISpawnCount++;

        base.OnFirstUpdate();
    }

    override protected void OnThink()
    {
        // Releases the thorn hold as soon as the thorn no longer lists this unit as a target.
        if (m_ThornAttack != null && !m_ThornAttack.IsAlreadyTarget(this))
        {
            m_ThornAttack = null;
        }

        float minCountDown = 0;
        switch (m_State)
        {
            // GetRandomSkillID returns -1 when no skill fits; casting is also skipped while
            // dashed, whirled, waved or shocked. Once the nearest in-range skill needs more than
            // m_WaitCastSkillTime, the unit walks again.
            case State.eAttacking:
                int skillID = GetRandomSkillID();
                if (skillID != -1 && !IsBeingDashed())
                    DoSkill(skillID);
                minCountDown = GetMinCountDownOfInRangeSkills();
                if (minCountDown > m_WaitCastSkillTime)
                    m_State = State.eMove;

                m_RelativeSpeed = 0f;

                break;

            case State.eGetPushingBack:
                // Pushback ends only when both velocity components fall below 0.1.
                if (Mathf.Abs(fastbody.velocity.x) < 0.1f && Mathf.Abs(fastbody.velocity.y) < 0.1f)
                    m_State = State.eMove;
                m_RelativeSpeed = -GetLayerGlobalSpeed();
                break;

            case State.eMove:
                minCountDown = GetMinCountDownOfInRangeSkills();
                // Example with both wait times at 2: a skill gets within 2 seconds of ready at
                // t=10, the stamp becomes 10, and the unit attacks from just after t=12. The stamp
                // is not cleared when skills fall out of range, so later re-entries can attack at
                // once.
                if (minCountDown < m_WaitCastSkillTime)
                {
                    if(m_FirstTargetInRangeTime < 0)
                    {
                        m_FirstTargetInRangeTime = Time.time;
                    }
                    if( Time.time - m_FirstTargetInRangeTime > m_FirstAttackWaitTime)
                    {
                        m_State = State.eAttacking;
                    }                    
                }
                m_RelativeSpeed = GetMoveSpeed();
                OnMoveState();
                break;

            case State.eGetStunned:
                // Uses the duration from the latest Stun call; a new stun restarts the timer
                // rather than adding to it.
                if (Time.time - m_StunnedStartTime > m_StunnedDurationTime)
                    m_State = State.eMove;

                m_RelativeSpeed = 0f;

                break;
        }
        base.OnThink();
    }

    override protected void OnUpdate()
    {    
        // Gravity scale is restored every frame; OnGetWhirling sets it to zero again on each frame
        // the unit is being whirled up.
        fastbody.Kinematic = m_FlyMode != FlyMode.eNone;
        fastbody.gravityScale = m_OriginalGravityScale;

        // Ends the break hold 0.5 seconds after the latest break hit even if no combo-end call
        // arrives; each new break hit moves this deadline forward.
        if (m_BeBreakAttacking && Time.time - m_BeBreakAttackTime > 0.5f)
        {
            OnComboAttackEnd(m_BreakAttack);
        }

        // Runs once per spawn: picks the walk clip and advances the animator by a random 0 to 1
        // seconds so units do not animate in step.
        if (!m_AnimUpdated && Time.frameCount % m_AnimUpdateID == 0)
        {
            RandomWalkAnimation();
            animator.Update(UnityEngine.Random.Range(0f, 1f));
            m_AnimUpdated = true;
        }

        if (m_Attacking && (Time.time - m_AttackTime) > m_AttackProtectTime)
        {
            m_Attacking = false;
        }

        if(m_CanCountDown)
        {
            // The countdown starts the first frame the unit's x is left of m_EntrancePosition,
            // then completes m_CountDown seconds later.
            if (!m_CountDownStarted)
            {
                if (transform.position.x < m_EntrancePosition)
                    OnCountDownStart();
            }

            if (m_CountDownStarted && !m_CountDownCompleted && (Time.time - m_CountDownStartTime > m_CountDown))
            {
                OnCountDownComplete();
            }

            if (CanPlayCountDownSpeech())
            {
                UIInterface.Instance.ShowSpeechText(this, m_CountDownSpeech.text, m_CountDownSpeech.time);

                m_CountDownSpeechStartTime = Time.time;
                m_CountDownSpeechPlayed = true;
                // A speech time of zero or less plays the text without holding the unit in place
                // through OnMoveState.
                m_CountDownSpeeching = m_CountDownSpeech.time > 0;
                OnCountDownSpeechPlayed();
            }

            if(IsRaging())
            {
                m_WoundBlood.UpdateColor(m_CountDownScaleColor);
            }

        }

        // Hides the stun effect once the state has left eGetStunned.
        if (m_State != State.eGetStunned && m_StunnedEffect != null && m_StunnedEffect.activeSelf)
            m_StunnedEffect.SetActive(false);

        base.OnUpdate();
    }
    
    protected override void OnMove()
    {
        // Dead units wait out m_DieAnimationTime and then only run base movement, skipping all
        // state and animator handling below.
        if (!IsAlived())
        {
            if (Time.time - m_DieTime >= m_DieAnimationTime)
                base.OnMove();
            return;
        }

        // An airborne walker gets -GetLayerGlobalSpeed, the same value used while being pushed
        // back.
        if (m_FlyMode == FlyMode.eNone && !m_Grounded)
            m_RelativeSpeed = -GetLayerGlobalSpeed();

        if (CharacterController2D.Instance.IsPushing())
        {
            m_RelativeSpeed =  GetMoveSpeed();            
        }

        // When AdjustPos had to move the unit right to keep its gap from the push point, walking
        // is replaced by -GetLayerGlobalSpeed for this frame.
        if (CharacterController2D.Instance.IsAlived() && CanBePushed())
        {
            if (AdjustPos(CharacterController2D.Instance.GetPushPoistion(IsRaging())))
            {
                m_RelativeSpeed = -GetLayerGlobalSpeed();
            }
        }
        

        if (m_BeBreakAttacking)
            fastbody.Kinematic = true;

        

        // eGetPushingBack is not listed, so base movement is skipped while the velocity from
        // PushBack or an attack end plays out.
        switch (m_State)
        {
            case State.eMove:
            case State.eAttacking:
            case State.eGetStunned:
                base.OnMove();
                break;

            case State.eGetWhirling:
                OnGetWhirling();
                break;

            case State.eGetWaving:
                OnGetWaving();
                break;

            case State.eGetShocking:
                OnGetShocking();
                break;
        }        

        // Example: PlaySpeed 1.2 and a negative relative speed give -1.2; the lerp moves the
        // smoothed value 20% of the way there per frame, so a sign flip blends over several
        // frames.
        float animSpeed = GetWalkAnimationSpeed() * Utilities.Sign(m_RelativeSpeed);
        bool beingDashed = IsBeingDashed();
        m_SmoothAnimSpeed = Mathf.Lerp(m_SmoothAnimSpeed, animSpeed, 0.2f);
        animator.SetFloat("Speed", m_SmoothAnimSpeed);
        animator.SetBool("GetDashed", beingDashed);
        animator.SetBool("GetPushed", m_ThornAttack != null);
        animator.SetBool("GetStunned", m_State == State.eGetStunned);

        if (m_ShieldEffect != null)
        {
            // && binds tighter than ||, so the shield plays when moving backwards in a Move-tagged
            // state or when in a GetPushed-tagged state, and only while not being dashed.
            if ((m_SmoothAnimSpeed < 0 && animator.GetCurrentAnimatorStateInfo(0).IsTag("Move") ||
                animator.GetCurrentAnimatorStateInfo(0).IsTag("GetPushed")) && !beingDashed)
            {
                m_ShieldEffectPS.Play();
            }
            else
            {
                if(m_ShieldEffectPS.IsPlaying())
                {
                    m_ShieldEffectPS.Stop();
                }                    
            }
        }
        
        
    }

    override public DamageResult OnGetAttack(BaseAttack attack)
    {
        // Only a truthy damage result triggers a reaction; type checks use exact GetType equality,
        // so subclasses of these attacks match no branch.
        DamageResult damage = base.OnGetAttack(attack);

        if (damage)
        {
            if (attack.GetType() == typeof(ThornAttack))
                m_ThornAttack = attack as ThornAttack;
            else
            {
				// Set by the branches whose hits may push the unit; the push happens further down,
				// only outside the capture states.
				bool cándNotifyPushBack = false;

                if (attack.GetType() == typeof(JetAttack))
                {
                    m_BeJetAttacking = true;
                }
                else if (attack.GetType() == typeof(ShockAttack))
                {
                    m_ShockAttack = attack as ShockAttack;
                    m_State = State.eGetShocking;
                }
                else if (attack.GetType() == typeof(MadAttack))
                {
                    cándNotifyPushBack = true;
                    OnGetHitAnimation(damage);
                }
                else if (attack.GetType() == typeof(ShadowAttack))
                {
                    OnGetHitAnimation(damage);
                }
                else if (attack.GetType() == typeof(BreakAttack))
                {
                    m_BreakAttack = attack as BreakAttack;
                    OnGetHitAnimation(damage);

                    // Raging units take the hit animation but are not held by break attacks.
                    if (!IsRaging())
                    {
                        m_BeBreakAttacking = true;
                        m_BeBreakAttackTime = Time.time;
                    }
                }
                else if (attack.GetType() == typeof(DashAttack))
                {
                    m_BeDashAttacking = true;
					// Only the last hit of a dash pushes, and only when dash pushback is enabled.
					cándNotifyPushBack = m_CanBePushedBackByDash && (attack as DashAttack).IsLastAttack();
                }
                else if (attack.GetType() == typeof(WhirlAttack))
                {
                    m_WhirlAttack = attack as WhirlAttack;
                    // Height and the starting phase are chosen on the first whirl hit only; later
                    // hits just refresh the attack reference.
                    if (m_State != State.eGetWhirling)
                    {
                        m_State = State.eGetWhirling;
                        m_WhirlingHeight = UnityEngine.Random.Range(m_WhirlAttack.m_WhirlHeightMin, m_WhirlAttack.m_WhirlHeightMax);
                        m_WhirlingTime = CalculateWhirlingTime();
                    }
                }
                else if (attack.GetType() == typeof(WaveAttack))
                {
                    m_WaveAttack = attack as WaveAttack;
                    m_State = State.eGetWaving;
                }
                else if (attack.GetType() == typeof(SweepAttack))
                {
                    // Sweep hits inside the attack protect window get no hit animation and no
                    // pushback; raging units are never pushed by sweeps.
                    if (!m_Attacking)
                    {
                        OnGetHitAnimation(damage);

                        if (!IsRaging())
                        {
							cándNotifyPushBack = m_CanBePushedBackBySweep;
                        }
                    }
                }
                else if (attack.GetType() == typeof(DummyAttack))
                {
					cándNotifyPushBack = m_CanBePushedBackByDummy;
                }

                // Whirl, wave and shock states defer their push and stun to OnAttackEnd. Otherwise
                // a positive stun time replaces eGetPushingBack with eGetStunned, while the
                // velocity set by PushBack remains.
                if (m_State != State.eGetWhirling && m_State != State.eGetWaving && m_State != State.eGetShocking)
                {
                    if (cándNotifyPushBack)
                    {
                        Vector2 speed = attack.GetPushBackSpeed() * UnityEngine.Random.Range(1f - m_PushbackRandomness, 1f);
                        PushBack(speed);
                    }
                    Stun(attack.GetStunTime());
                }
            }
        }

        return damage;
    }

    override protected bool OnDie(BaseAttack attack)
    {
        // Without a hidden body, the flags are cleared first so the Die trigger is not held back
        // by dash, stun or push animations.
        if (m_DieHideMainBody && m_MainBody != null)
        {
            m_MainBody.SetActive(false);
        }
        else
        {
            animator.SetBool("GetDashed", false);
            animator.SetBool("GetStunned", false);
            animator.SetBool("GetPushed", false);
            animator.SetTrigger("Die");
        }
        if (m_StunnedEffect != null)
        {
            m_StunnedEffect.SetActive(false);
        }

        m_ThornAttack = null;
        // Read by OnMove to delay base movement by m_DieAnimationTime.
        m_DieTime = Time.time;

        return base.OnDie(attack);
    }

    override public void OnComboAttackEnd(BaseAttack attack)
    {
        base.OnComboAttackEnd(attack);
        // Sets the velocity directly, so unlike PushBack there is no distance damping and no check
        // for an existing pushback; an active stun keeps its state.
        if (attack.GetType() == typeof(BreakAttack) && !IsRaging())
        {
            BreakAttack breakAttack = attack as BreakAttack;
            Vector2 speed = breakAttack.GetPushBackSpeed() * UnityEngine.Random.Range(1f - m_PushbackRandomness, 1f);
            fastbody.velocity = speed;

            m_BeBreakAttacking = false;
            m_BreakAttack = null;
            if (m_State != State.eGetStunned)
                m_State = State.eGetPushingBack;
        }
    }

    override public void OnAttackEnd(BaseAttack attack)
    {
        base.OnAttackEnd(attack);
        if (attack.GetType() == typeof(JetAttack))
            m_BeJetAttacking = false;
        else if (attack.GetType() == typeof(WhirlAttack))
        {
            // Whirl release: back to moving with a random fall velocity per axis between the
            // attack's minimum and maximum, then a possible stun overrides the state.
            m_WhirlAttack = attack as WhirlAttack;
            m_State = State.eMove;
            fastbody.velocity = new Vector2(UnityEngine.Random.Range(m_WhirlAttack.m_FallSpeedMin.x, m_WhirlAttack.m_FallSpeedMax.x),
                                      UnityEngine.Random.Range(m_WhirlAttack.m_FallSpeedMin.y, m_WhirlAttack.m_FallSpeedMax.y));
            Stun(attack.GetStunTime());
        }
        else if (attack.GetType() == typeof(WaveAttack))
        {
            // Wave and shock releases both switch to pushback with a randomized push velocity,
            // then apply the attack's stun, which takes over the state when positive.
            m_WaveAttack = attack as WaveAttack;
            m_State = State.eGetPushingBack;
            Vector2 speed = m_WaveAttack.GetPushBackSpeed() * UnityEngine.Random.Range(1f - m_PushbackRandomness, 1f);
            fastbody.velocity = speed;
            Stun(attack.GetStunTime());
        }
        else if (attack.GetType() == typeof(ShockAttack))
        {
            m_ShockAttack = attack as ShockAttack;
            m_State = State.eGetPushingBack;
            Vector2 speed = m_ShockAttack.GetPushBackSpeed() * UnityEngine.Random.Range(1f - m_PushbackRandomness, 1f);
            fastbody.velocity = speed;
            Stun(attack.GetStunTime());
        }
        else if (attack.GetType() == typeof(DashAttack))
        {
            m_BeDashAttacking = false;
        }
    }

    override protected bool CanCast(BaseAttack attack)
    {
        if (m_ThornAttack != null && !m_CanAttackWhenThorn)
            return false;
        return base.CanCast(attack);
    }

    protected override bool IsOutOfWorld()
    {
        // With a die animation the unit uses the plain world-bounds test instead of the base one.
        if (m_DieAnimationTime > 0)
            return Utilities.OutofWorld(transform.position);

        return base.IsOutOfWorld();
    }

    override protected bool CanEmitDust()
    {
        // Dust only appears on the ground while the relative speed is below -0.1.
        return m_Grounded && m_RelativeSpeed < -0.1f;
    }

    public override float GetShieldDamageRatio()
    {
        // Stunned units take full damage through their shield.
        if (m_State == State.eGetStunned)
        {
            return 0f;
        }
        return m_ShieldDamageRatio;
    }

    public override bool IsStunned()
    {
        // Time-based, so it can differ from m_State: a unit knocked into pushback or whirl during
        // a stun still reports stunned until the duration runs out.
        return Time.time - m_StunnedStartTime < m_StunnedDurationTime;
    }

    public override bool CanBeBreakAttack()
    {
        return CharacterController2D.Instance.IsAttackBreakWindow();
    }

    protected virtual bool CanBePushed()
    {
        return true;
    }

    protected virtual void OnMoveState()
    {
        if (m_CountDownSpeeching)
        {
            // Holds the unit for the speech duration, then lets it walk again.
            m_RelativeSpeed = -GetLayerGlobalSpeed();
            if (UnityEngine.Time.time - m_CountDownSpeechStartTime > m_CountDownSpeech.time)
            {
                m_CountDownSpeeching = false;                
            }
        }
    }    

    override public bool IsRaging()
    {
        // Rage starts when the speech plays, not when the countdown completes.
        return m_CountDownSpeechPlayed;
    }

    protected virtual void OnCountDownStart()
    {
        m_CountDownStartTime = Time.time;
        m_CountDownStarted = true;
    }

    protected virtual void OnCountDownComplete()
    {
        m_CountDownCompleted = true;
    }

    protected virtual void OnCountDownSpeechPlayed()
    {
        BuffPool buffPool = GetBuffPool();
        for (int i = 0; i < m_CountDownBuffs.Count; i++)
        {
            buffPool.NewBuff(m_CountDownBuffs[i], m_CountDownBuffs[i].name);
        }

        if (m_CountDownScaleRate > 0.000001f)
            iTween.ScaleAdd(gameObject, iTween.Hash("amount", Vector3.one * m_CountDownScaleRate, "time", 1.5f));       
    }

    //Animation Events
    public void setAttacking()
    {
        // Animation event that reopens the attack protect window.
        m_Attacking = true;
        m_AttackTime = Time.time;
    }

    protected void DoSkill(int id)
    {
        // Out-of-range ids, including -1, do nothing. A valid id starts its cooldown, fires its
        // animation trigger and leaves the cast to OnAttack.
        if (0 <= id && id < m_Attacks.Count)
        {
            m_CoolDownTable.Trigger(id);
            animator.SetTrigger(m_Attacks[id].m_AnimationTrigger);
            m_CurrentSkillID = id;

            m_Attacking = true;
            m_AttackTime = Time.time;

            if (m_Attacks[id].m_AttackEffect != null)
            {
                // The effect is spawned at its prefab's own position and parented to this unit.
                PoolSpawner.Spawn(m_Attacks[id].m_AttackEffect, m_Attacks[id].m_AttackEffect.transform.position, Quaternion.identity, transform);
            }
        }
    }

    override public void OnAttack(AnimationEvent e)
    {
        // Casts the skill DoSkill stored when the animation reaches its attack event.
        if (m_CurrentSkillID != -1)
        {
            CastSkill(m_CurrentSkillID);
        }
        base.OnAttack(e);
    }

    protected virtual void PushBack(Vector2 speed)
    {
        // Near-zero speeds, an ongoing pushback or a break hold leave the unit as it is; flying
        // units lose the vertical part.
        if (Mathf.Abs(speed.x) > 0.000001f || Mathf.Abs(speed.y) > 0.000001f)
        {
            if (m_State != State.eGetPushingBack && !m_BeBreakAttacking)
            {
                if (m_FlyMode != FlyMode.eNone)
                    speed.y = 0;

                // Example: 1 unit right of m_GetPushedPosition gives exp(-1.2) ≈ 0.30 of the
                // speed; at or left of it the factor is capped at 1.
                float dampling = Mathf.Min(1f, Mathf.Exp(-1.2f * (transform.position.x - m_GetPushedPosition)));
                fastbody.velocity = speed * dampling;
                m_State = State.eGetPushingBack;
            }
        }
    }

    protected float GetMoveSpeed()
    {
        if (m_WalkAnimations.Count > 0)
        {
            return m_WalkAnimations[m_WalkAnimationID].MoveSpeed;
        }
        return m_MoveSpeed;
    }

    protected bool IsBeingDashed()
    {
        // Whirl, wave and shock states count as being dashed too, which blocks casting and the
        // countdown speech.
        return m_BeDashAttacking || m_BeJetAttacking 
              || m_State == State.eGetWhirling
              || m_State == State.eGetWaving
              || m_State == State.eGetShocking;
    }

    public virtual void Stun(float duration)
    {
        // The stun timer restarts: a 3 second stun at t=0 followed by a 0.5 second stun at t=1
        // ends at t=1.5.
        if (m_CanBeStunned && duration > 0)
        {
            if (m_StunnedEffect != null)
                m_StunnedEffect.SetActive(true);

            m_StunnedStartTime = Time.time;
            m_StunnedDurationTime = duration;
            m_State = State.eGetStunned;
        }        
    }

    void OnDeSpawn()
    {
        SceneManager.Instance.m_SimpleAIDeSpawnCount++;
    }

    protected bool IsBeBreakAttacking()
    {
        return m_BeBreakAttacking;
    }

    bool AdjustPos(float xpos)
    {
        if (IsAlived())
        {
            float fLeftSideBoundToSelfCenter = transform.position.x - fastbody.bounds.min.x;
            // Target x is the push position minus the gap plus the distance from the unit's centre
            // to its left bound. Example: push 5, gap 0.5, half width 0.4 give 4.9.
            m_GetPushedPosition = xpos - m_GetPushedOffsetInternel + fLeftSideBoundToSelfCenter;
            float val = m_GetPushedPosition - transform.position.x;
            // Only a unit left of the target is moved, by 10 times the gap per second, easing it
            // right; from 4.4 at 60 fps it moves about 0.083 this frame.
            if (val > 0)
            {
                fastbody.position += new Vector2(val * Time.deltaTime * 10f, 0);
                return true;
            }

        }
        return false;
    }

    protected virtual bool CanPlayCountDownSpeech()
    {
        // The speech waits for a living unit whose countdown completed, which has not spoken yet
        // and stands at or left of the speech x, and which is not held, dashed, pushed back or
        // stunned.
        if (!IsAlived() || m_CountDownSpeechPlayed || !m_CountDownCompleted || transform.position.x > m_CountDownSpeech.postion)
            return false;

        if (m_BeBreakAttacking || IsBeingDashed())
            return false;

        if (m_State == State.eGetPushingBack || m_State == State.eGetStunned)
            return false;

        return true;
    }

    void AdjustAnimatorController()
    {
        // The cast requires the animator to start with an AnimatorOverrideController; base
        // controller and clips are copied into a new per-instance override so later clip swaps
        // affect only this unit.
        AnimatorOverrideController controller = (AnimatorOverrideController)animator.runtimeAnimatorController;
        AnimatorOverrideController runtimeController = new AnimatorOverrideController();
        runtimeController.name = "RuntimeController";
        runtimeController.runtimeAnimatorController = controller.runtimeAnimatorController;
        runtimeController.clips = controller.clips;
        animator.runtimeAnimatorController = runtimeController;
    }

    void RandomWalkAnimation()
    {
        if (m_WalkAnimations.Count > 0)
        {
            AnimatorOverrideController runtimeController = (AnimatorOverrideController)animator.runtimeAnimatorController;
            m_WalkAnimationID = UnityEngine.Random.Range(0, m_WalkAnimations.Count);
            // Swaps the "run" clip in this unit's own override controller.
            runtimeController[@"run"] = m_WalkAnimations[m_WalkAnimationID].Clip;
        }
        else
        {
            m_WalkAnimationID = 0;
        }
    }

    float GetWalkAnimationSpeed()
    {
        if (m_WalkAnimations.Count > 0)
        {
            return m_WalkAnimations[m_WalkAnimationID].PlaySpeed;
        }
        return 1;
    }

    void OnGetHitAnimation(DamageResult damage)
    {
        // Unshielded hits play a hit animation, skipped while raging or with an inactive animator,
        // and the hit sound; shielded hits play only the shield sound.
        if (!damage.shielded)
        {
            if (!IsRaging())
            {
                if (animator.gameObject.activeSelf)
                {
                    animator.SetTrigger(@"GetAttack");
                    // Integer Random.Range excludes the maximum, so the hit type is 1 or 2.
                    animator.SetInteger(@"GetAttackType", UnityEngine.Random.Range(1, 3));
                }
            }

            m_GetHitSound.pitchRandom = new Vector2(0.8f, 1f);
            SoundManager.PlayOnce(m_GetHitSound);
        }
        else
        {
            SoundManager.PlayOnce(m_ShieldSound);
        }
    }

    void OnGetWhirling()
    {
        // During a break hold the unit is not moved by the whirl.
        if (!m_BeBreakAttacking)
        {
            Vector3 pos = transform.position;

            if (m_CanBeWhirledUp)
            {
                // X circles the whirl centre as a sine of elapsed whirl time, while y eases toward
                // m_WhirlingHeight by 10 times the gap per second.
                float val = Mathf.Sin(m_WhirlingTime * m_WhirlAttack.m_WhirlSpeed) * CalculateWhirlingRaidus();
                float displacement = (m_WhirlingHeight - pos.y) * Time.deltaTime * 10f;

                fastbody.gravityScale = 0f;
                fastbody.position = new Vector2(m_WhirlAttack.transform.position.x + val, pos.y + displacement);
            }
            else
            {
                // Without whirl-up, x eases toward the whirl centre at 5 times the gap per second.
                float desX = m_WhirlAttack.transform.position.x;
                float Xdisplacement = (desX - pos.x) * Time.deltaTime * 5f;
                pos.x += Xdisplacement;
                fastbody.position = pos;
            }

            m_WhirlingTime += Time.deltaTime;
            
        }
    }

    void OnGetWaving()
    {
        if (!m_BeBreakAttacking)
        {
            Vector2 pos = fastbody.position;
            float desX = m_WaveAttack.transform.position.x;
            // Pulls x toward the wave's x at 5 times the gap per second, leaving y alone.
            float Xdisplacement = (desX - pos.x) * Time.deltaTime * 5f;
            pos.x += Xdisplacement;
            fastbody.position = pos;
        }
    }

    void OnGetShocking()
    {
        if (!m_BeBreakAttacking)
        {
            Vector2 pos = fastbody.position;
            float desX = m_ShockAttack.transform.position.x;
            // The shock only pushes the unit rightwards: it snaps x to the shock's x when that is
            // further right and never pulls it left.
            if (desX > pos.x)
            {
                pos.x = desX;
                fastbody.position = pos;
            }
        }
    }

    float CalculateWhirlingTime()
    {
        // Inverts the sine in OnGetWhirling so circling starts at the unit's current offset.
        // Example: radius 2, offset 1, speed 2 give asin(0.5)/2 ≈ 0.26 seconds, and sin(0.26*2)*2
        // ≈ 1. The clamp keeps asin defined when the offset exceeds the radius.
        float ratio = (transform.position.x - m_WhirlAttack.transform.position.x) / CalculateWhirlingRaidus();
        float whirlingTime = Mathf.Asin(Mathf.Clamp(ratio, -1f, 1f)) / m_WhirlAttack.m_WhirlSpeed;
        return whirlingTime;
    }

    float CalculateWhirlingRaidus()
    {
        // The radius widens with height: radius 1, cone 0.5 and height 4 give 3.
        return m_WhirlAttack.m_WhirlRadius + m_WhirlAttack.m_WhirlCone * m_WhirlingHeight;
    }
}
