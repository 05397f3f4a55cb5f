/*
 * Drives a PvP boss that casts skills through its state machine, takes hits and gets knocked away.
 * OnStart builds the animation, move and attacker-record helpers, respawns the boss and schedules
 * an opening skill. Each frame OnUpdate lowers two timers. One is a repel protection window that
 * CanBeAttacked reads; the other is a skill-2 impact window that suppresses hit animations.
 * OnGetAttack, OnLock and OnDamage record successful hits in attackerRecorder, and OnMove reads it
 * back to choose between the move controller, a special pushed motion or the base movement. Duel
 * mode runs through EnterDuelMode, DoDuelSkill and ExitDuelMode, which share attackObject and the
 * animator speed.
 */
using UnityEngine;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Model.BaseFsm;

namespace Bravebex.BattleSystem.Model.AI
{	
	public class PKBossAIMO : StateAIMO 
	{
		[System.NonSerialized, HideInInspector]
		public PKBossAIVO vo;
		[HideInInspector]
		public MobsMoveController moveController;
		public AttackerRecorder attackerRecorder;
		
		/// <summary>
		/// DoRepelEscape sets this to 2 seconds and OnUpdate lowers it; while it is above zero,
		/// CanBeAttacked lets only break, big-jet and parry attacks through.
		/// </summary>
		private float fRepelActionProtectTimer;
		
		//魔神砸地时间
		private float fTimePA;
		
		/// <summary>
		/// Counts sweep attacks that dealt damage and is never reset here, so repels keep firing on
		/// every m_RepelCountTimes-th sweep hit for the boss's whole life.
		/// </summary>
		private int hittedBySweepTimes;
		
		/// <summary>
		/// Used as the divisor of the sweep count in OnGetAttack: with 5, the 5th, 10th and 15th
		/// sweep hits call DoRepelEscape. It must not be zero, because the modulo would throw.
		/// </summary>
		public int m_RepelCountTimes = 5;
		
		
		/// <summary>
		/// Set in both OnAwake and OnStart, so it points at whichever boss instance ran those last.
		/// </summary>
		public static PKBossAIMO Instance = null;

		public void Respawn()
		{
			this.m_CasterState = CasterState.Normal;
			m_CoolDownTable.Reset();
			
			animController.TriggerAction(CharacterActionType.Action_Respawn);

			SnapToGround();
		}

		void OnDeSpawn()
		{
		}
		
		/// <summary>
		/// OnStart invokes this by name, so renaming it silently stops the opening attack. It casts
		/// skill 0 and starts the cooldown of skill 1 at the same moment.
		/// </summary>
		protected void CrashAttack()
		{
			//播放攻击特效，人翻倒镜头
			DoSkill(0);
			m_CoolDownTable.Trigger(1);
		}
		
		//设置魔神技能2的碰撞效果计时器
		public void SetPATime(float time)
		{
			// While this value is above zero, PlayGetHitAnimation skips the hit animation.
			// OnUpdate lowers it each frame and a big-jet hit sets it to zero.
			fTimePA = time;
		}
		
		//实现对魔神Boss的角色的Override
		/////////////////切换状态
		public override void DoRepelEscape()
		{
			// Does nothing while the boss is in the duel state, so a repel triggered by the sweep
			// count during a duel is dropped.
			if (stateMachine.GetCurrentState() == "DuelAttackedState")
			{
				return;
			}
			
			animator.SetBool("InDuelMode", false);
			animator.ResetTrigger("Separate");
			
			SceneManagerPvP sceneManager = SceneManager.Instance as SceneManagerPvP;
			if(sceneManager.RoundOver == false)
			{
				Debuger.LogError("How this happen!");
			}
			
			ATrace.LogWarning("------------DoRepelEscape!");
			// Launches the body at the configured repel velocity and hands movement to
			// moveController. The 2-second protection window then shields the boss from most
			// attacks while it flies.
			this.fastbody.velocity = skillValueObject.m_RepelSpeed;
			fastbody.Kinematic = false;
			moveController.DoRepelEscape();
			SetMoveSpeed(0);
			fRepelActionProtectTimer = 2f;
		}

		public void EnterDuelMode()
		{
			ATrace.LogWarning("PKBossAIMO: EnterDuelMode");
			FSMState<StateAIMO> state = stateMachine.GetState("DuelAttackedState");
			//先打断当前状态转移到士兵被打飞状态
			stateMachine.FinishChangeState(state);
		}
		
		public void DoDuelSkill()
		{
			ATrace.LogWarning("PKBossAIMO: DoDuelSkill");
			GameObject prefab = vo.m_DuelAttack;
			Vector3 pos = transform.position;
			Quaternion rot = transform.rotation;
			// A prefab that has a parent spawns at its own world pose; otherwise it spawns at the
			// boss's position and rotation.
			if(prefab.transform.parent != null)
			{
				pos = prefab.transform.position;
				rot = prefab.transform.rotation;
			}
			GameObject duelAttack = PoolSpawner.Spawn(prefab, pos, rot);
			SkillAttackMO attack = duelAttack.GetComponentInChildren<SkillAttackMO>();
			attack.ValueObject.m_Caster = this;
			
			animController.TriggerSkillAnimation(this, attack);
			
			// Stored as the current skill so that StateAIMO's animation-event handlers and
			// FinishCurrentSkill reach it.
			attackObject = duelAttack;
			// Worse parry grades make the animation faster: Perfect plays at 1x, Great at 1.5x and
			// Good at 2x. Any other grade leaves the speed as it was until ExitDuelMode resets it
			// to 1.
			GradeType grade = BattleInfoCtl.GetLastParryGradeType();
			switch(grade)
			{
				case GradeType.Perfect:
					animator.speed = 1f;
					break;
				case GradeType.Great:
					animator.speed = 1.5f;
					break;
				case GradeType.Good:
					animator.speed = 2f;
					break;
			}
		}
		
		public void ExitDuelMode()
		{
			ATrace.LogWarning("PKBossAIMO: ExistDuelMode");
			// Destroys the duel skill first, then stops the duel state and plays the abort action.
			FinishCurrentSkill();
			FSMState<StateAIMO> state = stateMachine.GetState("DuelAttackedState");
			(state as DuelAttackedState).StopNow();
			animController.TriggerAction(CharacterActionType.Action_Duel_Abort);
			//打断文字清理(动画播放一半被解散)
			OnOutBreakTrigger();
			animator.speed = 1f;
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			Instance = this;
			// This is null when the value object is not a PKBossAIVO, and every later read of vo
			// would then throw.
			vo = skillValueObject as PKBossAIVO;
		}

		protected override void OnStart()
		{
			Instance = this;
			// The helpers are created before base.OnStart. Respawn runs after it, so the state
			// machine and animator made in StateAIMO.OnStart already exist.
			MobsCondition condition = new MobsCondition(this);
			animController = new MobsAnimationController(condition);
			moveController = new MobsMoveController(this, fastbody);
			attackerRecorder = new AttackerRecorder(this);
			base.OnStart();
			
			Respawn();
			// The opening skill fires 2.5 seconds after start through a name-based Invoke.
			Invoke("CrashAttack", 2.5f);
			// Calls any method named OnPKBossAIMOStart on the scene manager's object.
			SceneManager.Instance.SendMessage("OnPKBossAIMOStart");
			m_WoundBlood.ReInitShader();
		}

		protected override void OnUpdate()
		{
			// Resets the body to non-kinematic every frame; OnMove makes it kinematic again only
			// while attackerRecorder reports a break attack.
			fastbody.Kinematic = false;
			base.OnUpdate();
			animController.OnUpdate();
			// Both timers keep falling below zero; they are only ever compared with zero.
			fRepelActionProtectTimer -= Time.deltaTime;
			
			//技能2的碰撞效果计时器
			fTimePA -= Time.deltaTime;
		}
		
		protected override void OnMove()
		{
			// In the duel state the boss drifts left at its move speed (zero once dead) on the
			// ground layer. AdjustPos then clamps it to the push position, and all other movement
			// is skipped.
			if (stateMachine.GetCurrentState() == "DuelAttackedState")
			{
				relativeSpeed = m_MoveSpeed;
				float moveDelta = Utilities.CalcuateLayerDelta(
					SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), IsAlived() ? relativeSpeed : 0);
				transform.position += new Vector3(-moveDelta, 0, 0);

				m_DustEffect.transform.localPosition = new Vector3(0, 0, 0);
				float pos = BattleInfoCtl.GetPushPosition();
				AdjustPos(pos);
				return;
			}
			
			//追踪技能1的发射效果
			if (attackerRecorder.InBreakAttack())
			{
				fastbody.Kinematic = true;
			}

			// When moveController does not handle this frame, there are three cases. A recorded
			// big-jet attacker, or a host in big-jet status, moves the boss by the special pushed
			// motion. Any other recorded attacker skill leaves it in place. With no recorded
			// attacker and no big-jet status, base movement runs.
			if (!moveController.OnMove())
			{
				//获取攻击自己技能，打断就去掉.
				SkillAttackMO attackerskill = attackerRecorder.GetAttackerSkill();
				
				if(attackerskill != null)
				{
					if(attackerskill.GetType() == typeof(BigJetAttackMO))
					{
						DoSpeicalMoveStatus(vo.m_MoveSpeed);
					}
				}
				else if(BattleInfoCtl.GetHostInfo().hcs == BattleInfoCtl.HostCharacterSkillStatus.HCS_BIGJET)
				{
						moveController.StopPushBack();
						DoSpeicalMoveStatus(vo.m_MoveSpeed);
				}
				else
				{
					base.OnMove();
				}
			}
		}
		
		void DoSpeicalMoveStatus(float Speed)
		{
		    //检查是否超过允许的位置
		    float pos = BattleInfoCtl.GetPushPosition();
			// When AdjustPos reports a clamp, the speed is replaced by the negated global layer
			// speed.
			if(AdjustPos(pos))
			{
				Speed = -GetLayerGlobalSpeed();
			}
			
		    // A positive delta moves the boss left (x decreases) and shifts the dust effect to
		    // local x = -1; otherwise the dust sits at the origin.
		    float moveDelta =  Utilities.CalcuateLayerDelta(
				SceneManager.Instance.m_SceneLevel.GroundLayerSpeed(), IsAlived() ? Speed : 0);			
			transform.position += new Vector3(-moveDelta, 0, 0);
			
			if ( moveDelta > 0 )
			{
			    if ( m_DustEffect != null )
			    {
					m_DustEffect.transform.localPosition = new Vector3(-1, 0, 0);
			    }				
			}
			else
			{
			    if ( m_DustEffect != null )
			    {
					m_DustEffect.transform.localPosition = new Vector3(0, 0, 0);
			    }				
			}
		}
		
		public override bool IsImmuneAttack(SkillAttackMO attack)
		{
			// The value object's own immunity check comes first. After that, if a skill is
			// running, SkillTable compares that skill with the incoming attack.
			if (vo.IsImmuneAttack(attack))
			{
				return true;
			}

			if (attackObject != null)
			{
				SkillAttackMO attacker = attackObject.GetComponent<SkillAttackMO>();
				return SkillTable.CheckImmuneAttack(attacker, attack);
			}
			
			return false;
		}
		
		public override bool CanBeBreakAttack()
		{
			// The boss can be break-attacked if the host is in its break window, if
			// attackerRecorder is in a break attack, or if the running skill's value object allows
			// it. With no running skill, only the first two checks can return true.
			if(HostCharacter.Instance.InBreakAttackWindow())
			{
				return true;
			}
			
			if (attackerRecorder.InBreakAttack())
			{
				return true;
			}
			
			if (attackObject != null)
			{
				SkillAttackVO attackVo = attackObject.GetComponent<SkillAttackVO>();	
				if(attackVo != null)
				{
					return attackVo.m_CanbeBreakAttack;
				}
			}
			return false;
		}

		protected virtual void PlayGetHitAnimation(DamageResult damage, SkillAttackMO attackedSkill)
		{
			ATrace.LogWarning("PlayGetHitAnimation: " + damage + "fTimePA:" + fTimePA + " attackedSkill:" + attackedSkill);
			// Unshielded hits always play a sound, the critical one for parry attacks, but the hit
			// animation is skipped while fTimePA is above zero. Shielded hits play only the shield
			// sound.
			if (!damage.shielded)
			{
				//受大型技能 魔神撞地面
				if(fTimePA <= 0)
				{
					animController.TriggerBeAttackedAnimation(this, attackedSkill);
				}
				vo.m_GetHitSound.pitchRandom = new Vector2(0.8f, 1);
			
				if(attackedSkill.GetType() == typeof(ParryAttackMO))
				{
					SoundManager.PlayOnce(vo.m_GetCriticalHitSound);
				} 
				else
				{
					SoundManager.PlayOnce(vo.m_GetHitSound);
				}
			}
			else
			{
				SoundManager.PlayOnce(vo.m_ShieldSound);
			}
		}
		
		public override DamageResult OnGetAttack(SkillAttackMO attack)
		{
			// The timer is zeroed before CanBeAttacked runs, so even a big jet rejected by the
			// protection window clears the skill-2 timer.
			if(attack.GetType() == typeof(BigJetAttackMO))
			{
				//又有大型技能,强制打断当前的技能2的碰撞效果
				fTimePA = 0;
			}
			
			if (CanBeAttacked(attack) == false)
			{
				// Rejected attacks skip the base handling and the attacker record entirely.
				return default(DamageResult);
			}
			
			DamageResult damage = base.OnGetAttack(attack);
			if (damage)
			{
				ATrace.LogWarning("PKBossAIMO::OnGetAttack()" + attack);
				attackerRecorder.OnGetAttacked(attack);
				// The hit animation plays only when no skill was running or the running skill
				// accepted the interruption.
				if (InterruptCurrentSkill(attack))
				{
					PlayGetHitAnimation(damage, attack);
				}
			}
			
			if((bool)damage)
			{
				if(attack.GetType() == typeof(SweepAttackMO))
				{
					if(++hittedBySweepTimes % m_RepelCountTimes == 0)
					{
						this.DoRepelEscape();
					}
				}
			}
			return damage;
		}

		/// <summary>
		/// OnGetAttack and OnLock share this filter. During the repel window only BreakAttackMO,
		/// BigJetAttackMO and ParryAttackMO pass, and DuelAttackMO never passes. The type checks
		/// are exact, so subclasses of those types are treated as other attacks.
		/// </summary>
		bool CanBeAttacked(SkillAttackMO attack)
		{
			if (fRepelActionProtectTimer > 0)
			{
				if (attack.GetType() != typeof(BreakAttackMO) && attack.GetType() != typeof(BigJetAttackMO) && attack.GetType() != typeof(ParryAttackMO))
				{
					return false ;
				}
			}
			if (attack.GetType() == typeof(DuelAttackMO))
			{
				return false;
			}
			return true;
		}

		public override DamageResult OnLock(SkillAttackMO attack)
		{
			ATrace.LogWarning("PKBossAIMO:OnLock() + this.fRepelActionProtectTimer:" + fRepelActionProtectTimer);
			if (CanBeAttacked(attack) == false)
			{
				return default(DamageResult);
			}
			
			DamageResult damage = base.OnLock(attack);

			if (damage)
			{
				ATrace.LogWarning("PKBossAIMO::OnLock()" + attack + "attackObject:" + attackObject);
				attackerRecorder.OnGetAttacked(attack);
				if (InterruptCurrentSkill(attack))
				{
					PlayGetHitAnimation(damage, attack);
				}
			}
			return damage;
		}
		
		public override DamageResult OnDamage(SkillAttackMO attack)
		{
			// Unlike OnGetAttack and OnLock, this path skips CanBeAttacked and never interrupts
			// the running skill; it only records the attacker and plays a sound.
			DamageResult damage = base.OnDamage(attack);

			if (damage)
			{
				attackerRecorder.OnGetAttacked(attack);
				if (!damage.shielded)
				{
					vo.m_GetHitSound.pitchRandom = new Vector2(0.8f, 1);
					SoundManager.PlayOnce(vo.m_GetHitSound);
				}
				else
				{
					SoundManager.PlayOnce(vo.m_ShieldSound);
				}
			}
			return damage;
		}
		
		public override void OnComboAttackEnd(SkillAttackMO attack)
		{
			base.OnComboAttackEnd(attack);
			attackerRecorder.OnComboAttackEnd(attack);
		}

		public override void OnAttackEnd(SkillAttackMO attack)
		{
			base.OnAttackEnd(attack);
			attackerRecorder.OnAttackEnd(attack);
		}

		void SetDead(float delay, bool playAnim = true)
		{
			// The guard makes death run once. It sets the global speed to the dead value, zeroes
			// life and power, plays the die animation and fade when asked, reports the death and
			// disables the state machine.
			if (m_CasterState != CasterState.Dead)
			{
				SceneManager.Instance.m_GlobalSpeed = vo.m_DeadGlobalSpeed;
				m_BattleData.LifeCur = 0;
				m_BattleData.PowerCur = 0f;
				m_CasterState = CasterState.Dead;
				if (playAnim)
				{
					((MobsAnimationController)animController).ResetTrigger();
					animator.SetTrigger("Die");
					FadeCharacterOpacity fader = GetComponent<FadeCharacterOpacity>();
					if (fader != null)
					{
						fader.Play(0);
					}
				}
				BattleInfoCtl.SetDead(1);				
				stateMachine.m_Enable = false;
			}
		}
		protected override bool OnDie(SkillAttackMO attack)
		{
			bool ret = base.OnDie(attack);
        	// Slow motion is scheduled 0.08 s later by name, while SetDead runs at once.
        	Invoke("OnDieSlowMotion", 0.08f);
			SetDead(1.5f, true);
			
			return ret;
		}

		void OnDieSlowMotion()
		{
			// A duration of zero or less turns off the death slow motion.
			if (vo.m_DieSlowMotionDuration > 0)
			{
				SceneManager.Instance.StartSlowMotion(vo.m_DieSlowMotionDuration, vo.m_DieSlowMotionScale, true);
			}
		}
	}
}
