/*
 * Drives the player-controlled hero. At start it wires up a move controller, a skill state
 * controller and an entrust state machine, and it routes animation events to whichever skill state
 * is current. On each unpaused frame, the state machine, the ground and dust check, movement and
 * the skill controller update in that order, while OnMove eases the hero horizontally toward
 * m_TargetPos. Incoming attacks and locks are first checked against skill 6 and the current
 * skill's immunity, then passed to the base damage logic. After that, hit reactions, sounds,
 * camera shake and screen wound effects play unless the fPATime timer is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;
using Bravebex.BattleSystem.Model.BaseFsm;
using UnityEngine;

namespace Bravebex.BattleSystem.Model
{
    public class HostCharacter : SkillCasterMO
    {
        [HideInInspector]
        public HostCharacterVO dataVO;

        protected LongCombo m_LongCombo;
        [HideInInspector]
        public Vector3 m_TargetPos;
        protected ComboTips m_ComboTips;
        [HideInInspector]
        public GradeTips m_GradeTips;
        protected ScreenWound m_ScreenWound;
        [HideInInspector]
        public BreakParryTrigger m_BreakTrigger;
        [HideInInspector]
        public bool m_CanAutoAdaptSpeed;
        [HideInInspector]
        public ThornAttackMO m_ThornAttack;

        [HideInInspector]
        public bool m_CanAutoAdjutTargetPos = true;

        [HideInInspector]
        public Animator animator;

        [HideInInspector]
        public ExtraData m_ExtraData;

        [HideInInspector]
        public SkillStateController skillStateController;
        private CharacterMoveController moveController;

        [HideInInspector]
        public GameObject m_DashCameraAnimInst;

        [HideInInspector]
        public Dictionary<string, float> m_UsageEffectTimeTable = new Dictionary<string, float> ();

        [HideInInspector]
        public Hashtable m_UniqueTable = new Hashtable ();

        /// <summary>
        /// The entrust state machine. It is disabled at start and switched on or off by
        /// SetEntrustFight.
        /// </summary>
        public HostEntrustStateMachine stateMachine;
        
        private PSController m_ZapPS = new PSController ();
        
        private PSController m_TrailPS = new PSController ();

        public SkillAttackMO currentSkillAttckerMO;

        public void SetPATimer (float time)
        {
            // While this value is positive, hits still deal damage but skip the hit animation and
            // the invalidate-timer reset. OnUpdate counts it down by frame time, so SetPATimer(1)
            // gives about one second.
            fPATime = time;
        }

        public void ResetTargetPos ()
        {
            // PlayWoodScreenEffect also invokes this by name to undo a slowing knock-back, so
            // renaming it breaks that Invoke without any compile error.
            m_TargetPos = dataVO.m_SpawnPos;
        }
        
        float fPATime;

        protected override bool CanEmitDust ()
        {
            if (!IsAlived ()) {
                return false;
            }

            return IsGrounded ();
        }

        public virtual void Respawn (float lifePercent = 1f)
        {
            m_TrailPS.Initialize (dataVO.m_TrailEffect);
            m_TrailPS.Play ();

            m_CanAutoAdaptSpeed = true;
            m_CasterState = CasterState.Normal;
            // x is fixed at -1 while y comes from the spawn position. SnapToGround at the end then
            // corrects y to the ground below.
            transform.position = new Vector3 (-1f, dataVO.m_SpawnPos.y, transform.position.z);
            transform.rotation = Quaternion.identity;
            // Life is set to a fraction of the maximum. For example, LifeMax 200 with lifePercent
            // 0.5 gives 100.
            m_BattleData.LifeCur = m_BattleData.LifeMax * lifePercent;
            m_BattleData.PowerCur = 0;
            fastbody.Kinematic = true;
            m_TargetPos = dataVO.m_SpawnPos;
            m_ThornAttack.Enable ();
            m_CoolDownTable.Reset ();
            m_ThornAttack.Disable (2.5f);
            // This needs animController, which OnStart creates before it calls Respawn.
            animController.TriggerAction (CharacterActionType.Action_Respawn);

            SnapToGround ();
        }
        
        public void SetEntrustFight (bool enable)
        {
            if (enable) {
                stateMachine.m_Enable = true;
                // Enabling forces the state machine into EnIdleState, so auto-fight restarts from
                // idle rather than from whatever state it last held.
                stateMachine.FinishChangeState (stateMachine.GetState ("EnIdleState"));
            }
            else {
                stateMachine.m_Enable = false;
            }
        }

        protected override void OnAwake ()
        {
            base.OnAwake ();

            m_ThornAttack = GetComponentInChildren<ThornAttackMO> ();
            m_BreakTrigger = GetComponentInChildren<BreakParryTrigger> ();
            // These lookups expect objects tagged ComboTips, GradeTips and ScreenWound to exist in
            // the scene when the hero wakes.
            m_ComboTips = Utilities.FindWithTag ("ComboTips").GetComponent<ComboTips> ();
            m_GradeTips = Utilities.FindWithTag ("GradeTips").GetComponent<GradeTips> ();
            m_ScreenWound = Utilities.FindWithTag ("ScreenWound").GetComponent<ScreenWound> ();

            dataVO = GetComponent<HostCharacterVO> ();
            // The same HostCharacterVO also serves as the skill value object for the caster base
            // class.
            skillValueObject = dataVO;
            

            // The static Instance is assigned here and again in OnStart. If there is more than one
            // HostCharacter, the last one to run wins.
            Instance = this;

            animator = GetComponentInChildren<Animator> ();

            stateMachine = new HostEntrustStateMachine (this);
        }

        public static HostCharacter Instance;

        protected override void OnStart ()
        {
            Instance = this;
            
            var condition = new CharacterCondition (this);
            // The controllers are built before base.OnStart and Respawn, because Respawn triggers
            // an animation through animController.
            animController = new ChrAnimationController (condition);

            skillStateController = new SkillStateController (this, m_CoolDownTable, m_CurrentAttacks);

            // The move controller receives the skill controller, so skillStateController must be
            // created first.
            moveController = new CharacterMoveController (this, fastbody, dataVO, skillStateController);

            dataVO.m_ThornAttack = m_ThornAttack;

            m_ZapPS.Initialize (dataVO.m_ZapEffect);
            m_ThornAttack.Enable ();

            base.OnStart ();
            // Respawn runs after base.OnStart, so the life and power it sets are applied after
            // m_BattleData.Reset.
            Respawn ();

            m_WoundBlood.ReInitShader ();
            
            // Auto-fight starts switched off; SetEntrustFight(true) turns it on.
            stateMachine.m_Enable = false;
        }

        protected override void OnUpdate ()
        {
            stateMachine.Update ();

            base.OnUpdate ();

            moveController.OnUpdate ();
            skillStateController.OnUpdate ();

            BattleInfoCtl.SetHostInfo (hcs, m_fMoveSpeed);

            #region DashCamera Anim
            // Once the dash attack in slot 2 has less remaining time than m_DashCameraEndTime, the
            // dash camera receives its DashEnd trigger. Clearing the reference makes this fire
            // once per dash. Slot 2 is cast to BigJetAttackMO, so it must hold that type whenever
            // it is non-null while a dash camera exists.
            if (m_DashCameraAnimInst != null && m_CurrentAttacks [2] != null && ((BigJetAttackMO)m_CurrentAttacks [2]).RemainedTime () < dataVO.m_DashCameraEndTime) {
                m_DashCameraAnimInst.GetComponent<Animator> ().SetTrigger ("DashEnd");
                m_DashCameraAnimInst = null;
            }
            #endregion

            // When animator layer 1 is in its Empty state, the AttackEnd parameter is set back to
            // 0.
            if (animator.GetCurrentAnimatorStateInfo (1).IsName ("Empty")) {
                animator.SetInteger ("AttackEnd", 0);
            }

            // Counts the hit-reaction suppression timer down. It can go negative, and any value at
            // or below zero lets reactions play.
            fPATime -= Time.deltaTime;
        }

        protected override void OnMove ()
        {
            if (m_CanAutoAdjutTargetPos && IsAlived ()) {
                AutoAdjustToTargetPos ();
            }
        }

        private void AutoAdjustToTargetPos ()
        {
            var localPos = m_TargetPos;
            // The hero moves a fixed fraction of the remaining gap each frame, so the approach
            // slows as it nears the target. For example, with target x 0 and hero x 2 the offset
            // is -2; with m_AutoRecoverSpeedFactor.y at 3 and a 0.02 s frame, the hero moves by
            // -0.12. Gaps of 0.01 or less are left alone.
            float offset = localPos.x - transform.position.x;

            if (Mathf.Abs (offset) > 0.01f) {
                float factor = 0;
                // Moving backward, with the target behind, uses .y; moving forward uses .x.
                if (offset < 0) {
                    factor = dataVO.m_AutoRecoverSpeedFactor.y;
                } 
                else {
                    factor = dataVO.m_AutoRecoverSpeedFactor.x;
                }

                fastbody.position += new Vector2 (offset * Time.deltaTime * factor, 0);
            }
        }

        void ResetLongCombo ()
        {
            // The tips fade only when there is a combo to clear.
            if (m_LongCombo.HitCount != 0) {
                m_LongCombo.HitCount = 0;
                m_ComboTips.Fade ();
            }
        }
        
        //multi-hit counter
        public override void IncrementComboHit (int count)
        {
            // Counts of zero or less are ignored, so they neither change the combo nor refresh
            // LastHitTime.
            if (count > 0) {
                m_LongCombo.HitCount += count;
                m_LongCombo.LastHitTime = Time.time;

                m_ComboTips.SetCombo (m_LongCombo.HitCount);
            }
        }
        public int DoSkill (int id)
        {
            if (!IsAlived ()) {
                return -1;
            }
            return skillStateController.DoSkill (id);
        }
        public bool IsDoingSpecialAttack ()
        {
            // Any status other than run or sweep counts as a special attack, and so does any
            // current action skill id above 0.
            if (hcs != BattleInfoCtl.HostCharacterSkillStatus.HCS_RUN
                && hcs != BattleInfoCtl.HostCharacterSkillStatus.HCS_SWEEP) {
                return true;
            }

            if (skillStateController.GetCurrentActionSkill () > 0) {
                return true;
            }
            
            return false;
        }
        
        public bool IsDoingSweepAttack()
        {
            // Action skill id 0 is treated as the sweep attack.
            if (skillStateController.GetCurrentActionSkill() == 0)
            {
                return true;
            }

            return false;
        }

        private float m_AttackBreakWindowTime;
        private float m_BreakWindowDuration;

        public bool InBreakAttackWindow ()
        {
            // SmallJet status keeps the window open. Otherwise it stays open for
            // m_BreakWindowDuration seconds after the last start or end of a SmallJet attack, or
            // the end of a Wave attack. For example, a Wave attack ending at t = 10 with a
            // duration of 0.3 keeps the window open until t = 10.3.
            if (hcs == BattleInfoCtl.HostCharacterSkillStatus.HCS_SMALLJET){
                return true;
            }

            if (Time.time - m_AttackBreakWindowTime < m_BreakWindowDuration) {
                return true;
            }

            return false;
        }
        
        public override bool IsAttackBreakWindow ()
        {
            return InBreakAttackWindow ();
        }

        private float _fLastBeingAttackedTime = 0;
        //跳跃
        public void DoJump (bool triggerAnimation = true)
        {
            // Jump requests within 0.5 s of a hit reaction are dropped; _fLastBeingAttackedTime is
            // set in OnGetHitAnimation.
            if (Time.time - _fLastBeingAttackedTime < 0.5f) {
                return;
            }

            var state = moveController.DoJump (triggerAnimation);
            Debuger.Log ("jumpResult:" + state);
        }

        public override bool IsImmuneAttack (SkillAttackMO attack)
        {
            // Immunity depends only on the running skill object. With no skill state or no skill
            // object, nothing is immune.
            var state = skillStateController.GetCurrentSkillState ();
            if (state != null && state.GetCurrentSkillMO () != null) {
                var mo = state.GetCurrentSkillMO ();
                return SkillTable.CheckImmuneAttack (mo, attack);
            }
            return false;
        }
        
        public override void OnAttack (AnimationEvent e)
        {
            var state = skillStateController.GetCurrentSkillState ();
            if (state != null) {
                state.OnAttack (e);
            }
        }

        public override void OnComboCheck (AnimationEvent e)
        {
            var state = skillStateController.GetCurrentSkillState ();
            if (state != null) {
                state.OnComboCheck (e);
            }
        }
        
        public override void OnSlowMotion (AnimationEvent e)
        {
            var state = skillStateController.GetCurrentSkillState ();
            if (IsAlived ()) {
                if (state != null) {
                    state.OnSlowMotion (e);
                }
                else {
                    // With no skill state, the slow-motion event still reaches the controller's
                    // current state when that state is an EmptySkillState.
                    EmptySkillState d = skillStateController.CurrentState as EmptySkillState;
                    if (d != null) {
                        d.OnSlowMotion (e);
                    } 
                }
            }
        }

        public override void OnSound (AnimationEvent e)
        {
            // Only the run footstep event is handled, and only while the game is unpaused and the
            // hero is grounded.
            if (!SceneManager.Instance.m_Pause && IsGrounded ()) {
                if (e.stringParameter.Equals ("run")) {
                    SoundManager.PlayOnce (dataVO.m_SoundFX.Run);
                }
            }
        }
        
        public override void OnPlayEffect (AnimationEvent e)
        {
            var state = skillStateController.GetCurrentSkillState ();
            if (state != null) {
                state.OnPlayEffect (e);
            }
        }
        
        public override void OnSkillStart (SkillAttackMO skillObject)
        {
            base.OnSkillStart (skillObject);

            currentSkillAttckerMO = skillObject;

            // This is an exact type match, so subclasses of SmallJetAttackMO do not open the
            // window.
            if (skillObject != null && skillObject.GetType () == typeof(SmallJetAttackMO)) {
                var vo = skillObject .ValueObject as SmallJetAttackVO;
                m_BreakWindowDuration = vo.m_BreakWindowTime;
                m_AttackBreakWindowTime = Time.time;
                ATrace.Log ("---------------OnSkillStart:Time:" + Time.time + " duration:" + m_BreakWindowDuration, "Host");
            }
            
            ATrace.Log ("OnSkillStart:" + skillObject, "Host");
        }
        
        public override void OnSkillEnd (SkillAttackMO skillObject)
        {
            currentSkillAttckerMO = null;

            // SmallJet and Wave attacks restart the break window when they end; the SmallJet
            // window was also opened at its start.
            if (skillObject != null && skillObject.GetType () == typeof(SmallJetAttackMO)) {
                var vo = skillObject .ValueObject as SmallJetAttackVO;
                m_BreakWindowDuration = vo.m_BreakWindowTime;
                m_AttackBreakWindowTime = Time.time;
                ATrace.Log ("---------------OnSkillEnd:" + skillObject + "Time:" + Time.time + " duration:" + m_BreakWindowDuration, "Host");
            } else if (skillObject != null && skillObject.GetType () == typeof(WaveAttackMO)) {
                var vo = skillObject .ValueObject as WaveAttackVO;
                m_BreakWindowDuration = vo.m_BreakWindowTime;
                m_AttackBreakWindowTime = Time.time;
                ATrace.Log ("---------------OnSkillEnd:" + skillObject + " duration:" + m_BreakWindowDuration, "Host");
            }
            
            ATrace.Log ("OnSkillEnd:" + skillObject, "Host");
            
            // The base end hook runs after currentSkillAttckerMO is cleared and the window is set.
            base.OnSkillEnd (skillObject);
        }

        public override void OnDoRepel (AnimationEvent e)
        {
            var state = skillStateController.GetCurrentSkillState ();
            // Repel events are ignored while a duel skill is running.
            if (state != null && state.GetType () == typeof(DuelSkillState)) {
                return;
            }
            
            // The event's int parameter selects the attack slot in m_CurrentAttacks.
            if (IsAlived () && m_CurrentAttacks [e.intParameter] != null) {
                m_CurrentAttacks [e.intParameter].TriggerDoRepelAction ();
            }
        }
        
        public override void OnDamage (AnimationEvent e)
        {
            if (IsAlived () && m_CurrentAttacks [e.intParameter] != null) {
                m_CurrentAttacks [e.intParameter].TriggerDamageCal ();
            }
        }

        protected virtual void OnGetHitAnimation (DamageResult damage, SkillAttackMO attackedSkill)
        {
            // The hit time is recorded before anything else, so even shielded hits block DoJump
            // for 0.5 s.
            this._fLastBeingAttackedTime = Time.time;
            
            if (!damage.shielded) {
                m_ThornAttack.Disable (0.8f);

                animController.TriggerBeAttackedAnimation (this, attackedSkill);

                // Sets the pitch range to 0.8 to 1.0 before each play of the hit sound.
                dataVO.m_GetHitSound.pitchRandom = new Vector2 (0.8f, 1.0f);
                SoundManager.PlayOnce (dataVO.m_GetHitSound);
            } 
            else {
                // A shielded hit plays only the shield sound, but the screen effects below still
                // run.
                SoundManager.PlayOnce (dataVO.m_ShieldSound);
            }
            
            if (attackedSkill != null) {
                PlayWoodScreenEffect (attackedSkill, ref damage);
            }
        }

        private void Vibrate ()
        {
            Handheld.Vibrate ();
        }
        
        /// <summary>
        /// Runs for every hit reaction that has a known attacking skill, whether shielded or not.
        /// </summary>
        private void PlayWoodScreenEffect (SkillAttackMO attackedSkill, ref DamageResult damage)
        {
            if (IxvaZo.SystemSetting.Ins.Vibration && attackedSkill.GetType () != typeof(DuelAttackMO)) {
                // Invoke calls Vibrate by name after 0.2 s. Duel attacks never vibrate.
                Invoke ("Vibrate", 0.2f);
            }

            if (attackedSkill.ValueObject.m_SlowingDistance > 0.0f) {
                // A slowing hit pushes the target back, and ResetTargetPos returns it to the spawn
                // position after m_SlowingTime. For example, with spawn x 0 and a slowing distance
                // of 1.5, the target sits at x -1.5 until the timer fires, so
                // AutoAdjustToTargetPos drags the hero back and then forward again.
                m_TargetPos.x -= attackedSkill.ValueObject.m_SlowingDistance;
                Invoke ("ResetTargetPos", attackedSkill.ValueObject.m_SlowingTime);
            }

            // There is no wound shake on a killing hit or on a duel attack.
            if (damage.type != DamageResultType.eKill && attackedSkill.GetType () != typeof(DuelAttackMO)) {
                var shake = dataVO.m_WoundCameraShake;
                RootCamera.Instance ().Shake (shake.x, shake.y, shake.z);
            }

            m_ScreenWound.PlayWound (m_BattleData.LifeCur, m_BattleData.LifeMax);
        }

        public override DamageResult OnGetAttack (SkillAttackMO attack)
        { 
           int skillId = skillStateController.GetCurrentActionSkill();
           ATrace.Log ("HostCharacter: OnGetAttack: "+attack + "Current Skill :"+ skillId, "Host");
            // While action skill 6 is active, the hero takes no attack at all and gets an empty
            // result.
            if (skillId == 6) {
                return new DamageResult (); 
            }

            #region Immune
            // Checks immunity against the prefab of the current skill. An immune attack returns an
            // empty result and leaves the skill running.
            var prefab = dataVO.GetSkillPrefabByID (skillId);
            if (prefab != null) {
                var mo = prefab.GetComponent<SkillAttackMO> ();
                if (SkillTable.CheckImmuneAttack (mo, attack)) {
                    var result = new DamageResult ();
                    ATrace.Log ("HostCharacter:OnGetAttack, interrupt skill:" + attack, "Host");
                    return result;
                }

                // A non-immune attack forces the current skill to quit before damage is applied.
                skillStateController.ForceQuitCurrentState ();
            }
            #endregion
            
            DamageResult damage = base.OnGetAttack (attack);
            if (damage) {
                // While fPATime is positive, damage is still taken, but no hit reaction plays and
                // the invalidate timer is not reset.
                if (fPATime <= 0) {
                    OnGetHitAnimation (damage, attack);
                    skillStateController.ResetInvalidateTimer ();
                }

                ATrace.Log ("HostCharacter: OnGetAttack: OnGetHitAnimation", "Host");
            } else {
                ATrace.Log ("HostCharacter: OnGetAttack: No Damage:","Host");
            }

            return damage;
        }

        public override DamageResult OnLock (SkillAttackMO attack)
        {
            int skillId = skillStateController.GetCurrentActionSkill ();
            ATrace.Log ("HostCharacter: OnLock: " + attack + "Current Skill :" + skillId, "Host");
            if (skillId == 6) {
                return new DamageResult (); 
            }
            #region Immune
            // This is the same immunity check as in OnGetAttack, except that a non-immune lock
            // does not force the current skill to quit.
            var prefab = dataVO.GetSkillPrefabByID (skillId);
            if (prefab != null) {
                var mo = prefab.GetComponent<SkillAttackMO> ();
                if (SkillTable.CheckImmuneAttack (mo, attack)) {
                    var result = new DamageResult ();
                    return result;
                }
            }
            #endregion
            
            DamageResult damage = base.OnLock (attack);
            if (damage && fPATime <= 0) {
                OnGetHitAnimation (damage, attack);
                skillStateController.ResetInvalidateTimer ();
            }
            return damage;
        }

        public void StopDuelAttackNow ()
        {
            // Acts only when the current skill state is a DuelSkillState; otherwise it just logs a
            // warning.
            DuelSkillState state = skillStateController.GetCurrentSkillState () as DuelSkillState;
            if (state != null) {
                state.Stop ();
                animController.TriggerAction (CharacterActionType.Action_Duel_Abort);
            } else {
                Debuger.LogWarning ("StopDuelAttackNow Error!");
            }
        }

        private void SetDead (float delay, bool playAnim)
        {
            // The state check means repeated deaths apply the death effects only once.
            if (m_CasterState != CasterState.Dead) {
                // Death also changes the scene's global speed to the configured value.
                SceneManager.Instance.m_GlobalSpeed = dataVO.m_DeadGlobalSpeed;
                
                m_BattleData.LifeCur = 0;
                m_BattleData.PowerCur = 0;
                m_CasterState = CasterState.Dead;
                m_ThornAttack.Disable (10000f);

                if (playAnim) {
                    animator.SetTrigger ("Dead");

                    FadeCharacterOpacity fade = GetComponent<FadeCharacterOpacity> ();
                    if (fade != null)
                    {
                        fade.Play(1);
                    }
                }
                
                SoundManager.PlayOnce (dataVO.m_SoundFX.Die);

                RootCamera.Instance ().Shake (dataVO.m_DeadCameraShake.x, dataVO.m_DeadCameraShake.y, dataVO.m_DeadCameraShake.z);

                BattleInfoCtl.SetDead (0);
            }
        }

        protected override bool OnDie (SkillAttackMO attack)
        {
            // Slow motion is scheduled by method name 0.08 s after death, so renaming
            // OnDieSlowMotion breaks it without any compile error.
            Invoke ("OnDieSlowMotion", 0.08f);
            SetDead (1.5f, true);

            return base.OnDie (attack);
        }

        void OnDieSlowMotion ()
        {
            // A duration of zero or less skips slow motion.
            if (dataVO.m_DieSlowMotionDuration > 0) {
                SceneManager.Instance.StartSlowMotion (dataVO.m_DieSlowMotionDuration, dataVO.m_DieSlowMotionScale, true);
            }
        }
    }
}
