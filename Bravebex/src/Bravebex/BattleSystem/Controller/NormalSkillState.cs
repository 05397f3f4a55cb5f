namespace Bravebex.BattleSystem.Controller {
	using System.Collections.Generic;
	using Data;
	using Model;
	using UnityEngine;
	using Utils.State;

	public class NormalSkillState : IState
	{
		/// <summary>
		/// The skill caster.
		/// </summary>
		protected HostCharacter skillCaster = null;

		/// <summary>
		/// The state machine.
		/// </summary>
		protected SkillStateController stateMachine = null;

		/// <summary>
		/// The animator.
		/// </summary>
		protected Animator animator = null;

		/// <summary>
		/// The cool down table.
		/// </summary>
		protected CoolDownTable m_CoolDownTable = null;

		/// <summary>
		/// The m_ attacks.
		/// </summary>
		protected List<SkillAttackMO> m_Attacks = null;

		/// <summary>
		/// Normals the skill state.
		/// </summary>
		/// <param name="caster">Caster.</param>
		/// <param name="skillID">Skill I.</param>
		/// <param name="coolTable">Cool table.</param>
		/// <param name="tmpAttacks">Temp attacks.</param>
		public NormalSkillState(HostCharacter caster, int skillID, CoolDownTable coolTable, SweepAttackMO[] tmpAttacks)
		{			
			// The caster must already have its skillStateController, dataVO and the components
			// fetched below, because the constructor reads them all.
			skillCaster = caster;
			currentSkillID = skillID;
			stateMachine = caster.skillStateController;
			m_CoolDownTable = coolTable;
			m_CurrentAttacks = tmpAttacks;
			m_DashCameraAnim = caster.dataVO.m_DashCameraAnim;
			m_SoundFX = caster.dataVO.m_SoundFX;
			animator = caster.GetComponentInChildren<Animator>();
			unscaleTime = caster.GetComponent<UnscaleTime>();
			m_ThornAttack = caster.GetComponentInChildren<ThornAttackMO>();
			m_WoundBlood = caster.GetComponent<WoundBlood>();
			m_BuffPool = caster.GetComponent<BuffPool>();
			m_ZapEffect = caster.dataVO.m_ZapEffect;
			// m_ZapPS is initialised once here, and later Start and Stop calls reuse that
			// instance.
			m_ZapPS.Initialize(m_ZapEffect);

			InitAttacksData();
		}

		/// <summary>
		/// 初始化所有的临时攻击对象数据,这是用来优化连招的频繁实例化创建对象
		/// </summary>
		private void InitAttacksData()
		{
			ResetShortCombo();
			m_Attacks = new List<SkillAttackMO>();
			
			// m_Attacks keeps the same indices as m_Skills minus null entries, so a null skill
			// slot shifts every later ID.
			foreach (GameObject skillObject in skillCaster.skillValueObject.m_Skills) 
			{
				if (skillObject != null) {
					// Get all attack from skill value objects.
					var sweepAttack = Utilities.GetComponentInChildren<SkillAttackMO>(skillObject);
					
					if (sweepAttack == null) {
						Debuger.LogError("Can't find SkillAttackMO component in:" + skillObject.name);
					}
					else {
						var vo = sweepAttack.GetComponent<SkillAttackVO>();
						sweepAttack.ValueObject = vo;
					}
					
					// A null lookup result is still added so the indices stay aligned, but OnEnter
					// will then fail on that ID.
					m_Attacks.Add(sweepAttack);
				}
			}
		}

		/// <summary>
		/// 技能基类的进入，负责各种技能特效和动画效果的开始
		/// </summary>
		public virtual void OnEnter()
		{
			ATrace.Log("NormalSkillState: currentSkillID = " + currentSkillID);
			int skillID = currentSkillID;
			bSkillOverTickNow = false;
			// The skill ID indexes m_Attacks directly and must be within its range.
			SkillAttackMO skill = m_Attacks[skillID];
			currentAttack = skill as SweepAttackMO;
			m_CoolDownTable.Trigger(skillID);
			skillCaster.animController.ResetSkillTriggers();
			skillCaster.animController.TriggerSkillAnimation(skillCaster, skill);
			skillCaster.OnSkillStart(skill);

			// Only skills with a time-freeze prefab start the ultimate. The animator switches to
			// unscaled time so this character keeps animating while the time scale is frozen, and
			// OnPostAttackProccess switches it back.
			if (skill.ValueObject.m_TimeFreeze != null)
			{
				//PK 时间模式
				m_TimeFreezeInst = PoolSpawner.Spawn(skill.ValueObject.m_TimeFreeze.gameObject).GetComponent<PKTimeFreeze>();
				// When the freeze ends, its callback despawns the instance and hides the zap
				// effect.
				m_TimeFreezeInst.OnInvoke = StopZapEffect;

				skillCaster.m_DashCameraAnimInst = PoolSpawner.Spawn(m_DashCameraAnim);

				//PK vs 特效，呈现与技能之上
				StartZapEffect();
				m_TrailPS.Stop();

				//声音，蓄力
				SoundManager.PlayOnce(m_SoundFX.Prepare);

				//配合TimeFreeze，时间变为 0f，其他物体将不会执行更新，本角色只可以进行插入时间模型
				animator.updateMode = AnimatorUpdateMode.UnscaledTime;
				unscaleTime.Enable(true);
				UIInterface.Instance.EnableGameUI(false);
			}

			if (skill.GetType() == typeof(BigJetAttackMO) && m_WoundBlood != null) {
				m_WoundBlood.Stop();
			}

			//假如地刺在冷却中，就禁用地刺，正常情况下是让玩家不可以使用地刺
			m_ThornAttack.Disable(skill.ValueObject.GetThornCoolDownTime(0));
			SceneManager.Instance.StopAllSlowMotion(false);
			ATrace.Log("NormalSkillState:OnEnter()" + currentSkillID + " currentAttack:" + currentAttack);
		}

		/// <summary>
		/// 技能基类的退出,负责各种技能特效和动画效果的结束
		/// </summary>
		/// <param name="nextState">Next state.</param>
		public virtual void OnExit(IState nextState)
		{
			ATrace.Log("NormalSkillState:OnExit()" + currentSkillID + " currentAttack:" + currentAttack);
			// Restores normal animation speed, which the charge ratio may have changed.
			SetAnimationRatio(1f);
			currentAttack = null;
			ATrace.Log("NormalSkillState:OnExit()" + currentSkillID + " nextState:" + nextState);
		}

		/// <summary>
		/// 技能基类的每一帧的更新
		/// </summary>
		public virtual void OnUpdate()
		{
			if (bSkillOverTickNow)
			{
				// After the attack spawns, landing back in a "move" tagged state means the clip
				// ended without a transition, so the machine is forced into the empty state.
				CheckEmptyAnmation();
			}
		}

		/// <summary>
		/// 当角色被被弹，技能会立刻取消
		/// </summary>
		public virtual void ForceQuit()
		{
			if (currentAttack != null)
			{
				skillCaster.OnSkillEnd(currentAttack);
				currentAttack.DestroySkill();
				currentAttack = null;
			}

			skillCaster.animController.ResetSkillTriggers();
		}

		/// <summary>
		/// Gets the current skillMO.
		/// </summary>
		/// <returns>The current skillMO.</returns>
		public SkillAttackMO GetCurrentSkillMO()
		{
			if (currentAttack != null)
			{
				return currentAttack;
			}
			else
			{
				// When no sweep attack is active, the thorn attack is reported as the current
				// skill.
				return m_ThornAttack;
			}

		}

		/// <summary>
		/// Determines whether this instance is skill finished.
		/// </summary>
		/// <returns><c>true</c> if this instance is skill finished; otherwise, <c>false</c>.</returns>
		public bool IsSkillFinished()
		{
			// Always false, so DoSkill never interrupts a plain NormalSkillState.
			return false;
		}

		/// <summary>
		/// Checks the empty anmation, 防止状态卡顿。 假如技能太长，自动退回到Move状态。
		/// </summary>
		private void CheckEmptyAnmation()
		{
			if (skillCaster.animator.GetCurrentAnimatorStateInfo(0).IsTag("move"))
			{
				skillCaster.animController.SetTrigger("AttackEnd", 0);
				stateMachine.doEmptyState(currentAttack, currentSkillID);
			}
		}

		/// <summary>
		/// Reenter the specified skillID.
		/// 1. 当前动作可取消，打断
		/// 2. 当前动作未释放前，打断(仅仅地刺支持）
		/// </summary>
		/// <returns>The enter.</returns>
		/// <param name="skillID">Skill I.</param>
		public virtual int ReEnter(int skillID)
		{
			if (skillID != currentSkillID)
			{
				return -1;
			}
			// The base state always refuses re-entry; subclasses override this.
			return -1;
		}

		/// <summary>
		/// Sets the animation ratio, 用来控制按下技能的时间，改变技能的攻击速度
		/// </summary>
		/// <param name="speed">Speed.</param>
		public void SetAnimationRatio(float speed)
		{
			animator.speed = speed;
			attackPS.SetSpeed(speed);
		}

		#region PK MODE

		/// <summary>
		/// The m_ zap effect.
		/// </summary>
		protected GameObject m_ZapEffect = null;

		/// <summary>
		/// The m_ zap PS, where the effects will run
		/// </summary>
		protected PSController m_ZapPS = new PSController();

		/// <summary>
		/// The m_ trail PS, //曳光特效
		/// </summary>
		protected PSController m_TrailPS = new PSController();

		protected PSController attackPS = new PSController();

		/// <summary>
		/// Starts the zap effect.
		/// </summary>
		private void StartZapEffect()
		{
			m_ZapEffect.SetActive(true);
			m_ZapPS.Stop();
			m_ZapPS.Play();
		}

		/// <summary>
		/// Stops the zap effect.
		/// </summary>
		private void StopZapEffect()
		{
			PoolSpawner.DeSpawn(m_TimeFreezeInst.gameObject);
			m_TimeFreezeInst = null;
			m_ZapEffect.SetActive(false);
		}

		/// <summary>
		/// The m_ time freeze inst.
		/// </summary>
		protected PKTimeFreeze m_TimeFreezeInst = null;

		/// <summary>
		/// The m_ dash camera anim.
		/// </summary>
		protected GameObject m_DashCameraAnim = null;

		#endregion

		#region combo attack mechanism

		//技能攻击连击序列的数据
		protected SweepAttackMO[] m_CurrentAttacks = null;

		/// <summary>
		/// The current skill ID.
		/// </summary>
		public int currentSkillID = -1;
		protected SoundFX m_SoundFX;
		protected UnscaleTime unscaleTime = null;
		protected ThornAttackMO m_ThornAttack = null;
		protected SweepAttackMO currentAttack = null;
		protected WoundBlood m_WoundBlood = null;
		protected BuffPool m_BuffPool = null;
		protected ShortCombo m_ShortCombo;
		private bool bSkillOverTickNow = false;

		/// <summary>
		/// Reset a short combo state, set it to default.
		/// </summary>
		protected void ResetShortCombo()
		{
			m_ShortCombo.Count = 0;
			m_ShortCombo.Ticket = -1;
			m_ShortCombo.AttackID = 0;
		}

		/// <summary>
		/// 技能释放中需要创建攻击对象
		/// </summary>
		public virtual void OnAttack(AnimationEvent e)
		{
			if (e.intParameter != currentSkillID)
			{
				return;
			}

			// The animation event's int parameter must equal the current skill ID; events from
			// other clips are ignored.
			currentAttack = skillCaster.CastSkill(e.intParameter) as SweepAttackMO;
			// The cast result must be a SweepAttackMO, otherwise currentAttack is null here.
			this.attackPS.Initialize(currentAttack.gameObject, false);

			//由数值对象赋值，需要控制攻击对象的生成时间   
			m_CurrentAttacks[e.intParameter] = currentAttack;

			currentAttack.SetCurrentCombo(m_ShortCombo.Count);
			currentAttack.SetDamageDelay(e.floatParameter);

			//每次攻击完毕后修正地刺的CoolDownTimer
			var ValueObject = currentAttack.ValueObject as SweepAttackVO;
			m_ThornAttack.Disable(ValueObject.GetThornCoolDownTime(0));

			OnPostAttackProccess(e);
		}

		/// <summary>
		/// Raises the post attack proccess event.
		/// </summary>
		private void OnPostAttackProccess(AnimationEvent e)
		{
			// Skill 2 is treated as the big jet: its duration comes from the caster's data, and if
			// a time freeze is running, normal time resumes here.
			if (e.intParameter == 2)
			{
				BigJetAttackVO value = currentAttack.ValueObject as BigJetAttackVO;
				value.m_DurationTime = this.skillCaster.dataVO.m_DashDurationTime;
				
				if (m_TimeFreezeInst != null)
				{
					m_TrailPS.Play();

					//停止 插入时间模型
					unscaleTime.Enable(false);
					animator.updateMode = AnimatorUpdateMode.Normal;
				}
			}

			// From this point OnUpdate starts checking for a stuck animation.
			bSkillOverTickNow = true;
		}

		/// <summary>
		/// Raises the combo check event.
		/// </summary>
		public virtual void OnComboCheck(AnimationEvent e)
		{
			// The combo count is passed in before the reset, so the end trigger uses the count
			// reached.
			skillCaster.animController.SetTrigger("AttackEnd", m_ShortCombo.Count + 1);
			ResetShortCombo();
		}

		/// <summary>
		/// Raises the slow motion event.
		/// </summary>
		/// <param name="e">Animation event.</param>
		public virtual void OnSlowMotion(AnimationEvent e)
		{
			if (currentAttack != null)
			{
				currentAttack.TriggerSlowMotion();
			}
		}

		/// <summary>
		/// Raises the play effect event.
		/// </summary>
		/// <param name="e">Animation event.</param>
		public virtual void OnPlayEffect(AnimationEvent e)
		{
			if (currentAttack != null)
			{
				currentAttack.PlayEffect(e.intParameter);
			}
		}

		#endregion
	}
}
