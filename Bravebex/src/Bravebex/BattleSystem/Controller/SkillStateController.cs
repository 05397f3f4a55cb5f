namespace Bravebex.BattleSystem.Controller
{
	using System.Collections.Generic;
	using Model;
	using Model.AI;
	using UnityEngine;
	using Utils.State;

	/// <summary>
	/// Skill state machine for the host character. States are created lazily per key ID and cached,
	/// and only the listed transitions are legal.
	/// </summary>
	public class SkillStateController : StateMachine
	{
		/// <summary>
		/// The skill caster.
		/// </summary>
		protected HostCharacter skillCaster = null;

		/// <summary>
		/// The states instance map.
		/// </summary>
		protected Dictionary<int, NormalSkillState> statesInstanceMap = null;

		/// <summary>
		/// The cool tables.
		/// </summary>
		private CoolDownTable coolTables = null;

		/// <summary>
		/// The m_ current attacks.
		/// </summary>
		private SweepAttackMO[] m_CurrentAttacks;

		/// <summary>
		/// The skill invalidate protect timer.
		/// </summary>
		protected float skillInvalidateProtectTimer;

		/// <summary>
		/// The empty skill state.
		/// </summary>
		private EmptySkillState emptySkillState = new EmptySkillState();

		/// <summary>
		/// The parameter sampling of key presses.
		/// </summary>
		private ParameterSampling paramSample = new ParameterSampling();

		/// <summary>
		/// Initializes a new instance of the <see cref="SkillStateController"/> class.
		/// </summary>
		public SkillStateController(HostCharacter caster, CoolDownTable coolTable, SweepAttackMO[] tmpAttacks)
		{
			skillCaster = caster;
			coolTables = coolTable;
			m_CurrentAttacks = tmpAttacks;

			statesInstanceMap = new Dictionary<int, NormalSkillState>();

			// temp transition map, doesn't include probability now.

			SetLegalTransition(typeof(EmptySkillState), typeof(NormalSkillState));
			SetLegalTransition(typeof(EmptySkillState), typeof(ComboSkillState));
			SetLegalTransition(typeof(NormalSkillState), typeof(EmptySkillState));
			SetLegalTransition(typeof(ComboSkillState), typeof(EmptySkillState));
			SetLegalTransition(typeof(NormalSkillState), typeof(ComboSkillState));
			SetLegalTransition(typeof(ComboSkillState), typeof(NormalSkillState));
			SetLegalTransition(typeof(EmptySkillState), typeof(DuelSkillState));
			SetLegalTransition(typeof(DuelSkillState), typeof(EmptySkillState));
			SetLegalTransition(typeof(DuelSkillState), typeof(NormalSkillState));
			SetLegalTransition(typeof(DuelSkillState), typeof(ComboSkillState));
		}

		#region Skill logic

		/// <summary>
		/// 当出现弹开状态时调用且EmptySkillState；
		/// </summary>
		public void ResetInvalidateTimer()
		{
			ATrace.Log("SkillStateController:ResetInvalidateTimer()");
			// Blocks new skills for 0.3 seconds after a repel, and returns to the empty state.
			skillInvalidateProtectTimer = 0.3f;
			doEmptyState();
		}
		
		/// <summary>
		/// Force quits the current state.
		/// </summary>
		public void ForceQuitCurrentState()
		{
			ATrace.Log("SkillStateController:ForceQuitCurrentState()");
			var state = CurrentState as NormalSkillState;

			if (state != null)
			{
				state.ForceQuit();
			}
			doEmptyState();

			if (CurrentState != emptySkillState)
			{
				Debuger.LogError("Not empty skill state ! error!");
			}
		}

		/// <summary>
		/// Sets the protecte timer, 重置保护状态时间
		/// </summary>
		/// <param name="time">Time.</param>
		public void SetProtecteTimer(float time)
		{
			skillInvalidateProtectTimer = time;
		}

		/// <summary>
		/// 获取当前连招中按下了多久按键
		/// </summary>
		/// 
		/// <returns>The key press time ratio computed the control effect.</returns>
		public float GetKeyPressRatio()
		{
			return paramSample.Query("PressKey");
		}

		protected bool CheckParryCrashIn(int skillID)
		{
			if (skillID == 0)
			{
				//break skills.
				SkillAttackMO briSkill = skillCaster.m_BreakTrigger.GetBreakSkillAttackMO();
				if (null != briSkill && briSkill.GetType() == typeof(CrashAttackMO))
				{
					return true;
				}
			}
			return false;
		}

		private bool CheckInDuelMode(int skillID)
		{
			GameObject chr = skillCaster.m_BreakTrigger.GetBreakAttackerObject();
			if (null != chr)
			{
				StateAIMO objAI = chr.GetComponent<StateAIMO>();
				if (objAI != null && objAI.GetAttackObject() != null)
				{
					if (objAI.GetAttackObject().GetComponent<CrashPreDuelAttackMO>() != null)
					{
						return true;
					}

					if (objAI.GetAttackObject().GetComponent<DuelAttackMO>() != null)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 打断功能应该写到这里面
		/// </summary>
		/// <returns>The skill.</returns>
		/// <param name="skillID">Skill I.</param>
		public int DoSkill(int skillID)
		{
			// The protect timer counts down in OnUpdate; while it is positive every skill request
			// is refused.
			if (skillInvalidateProtectTimer > 0f)
			{
				ATrace.Log("SkillStateController can't do skill now. current skill in performing:" + skillCaster.curSkillStatus);
				return -1;
			}

			if (skillCaster.curSkillStatus == BattleInfoCtl.HostCharacterSkillStatus.HCS_SMALLJET ||
				skillCaster.curSkillStatus == BattleInfoCtl.HostCharacterSkillStatus.HCS_BIGJET ||
				skillCaster.curSkillStatus == BattleInfoCtl.HostCharacterSkillStatus.HCS_SHOCK)
			{
				ATrace.Log("SkillStateController can't do skill now. current skill in performing:" + skillCaster.curSkillStatus);
				return -1;
			}

			int realKeyPressID = skillID;
								   
			// During a break window, key 0 becomes skill 3, or skill 5 (duel) when a crash or
			// pre-duel attack is incoming.
			if (skillCaster.m_BreakTrigger.CanTriggerBreak())
			{
				if (CheckParryCrashIn(skillID))
				{
					realKeyPressID = 5;
					// This assumes the scene manager is a SceneManagerPvP, because the cast result
					// is used without a null check.
					SceneManagerPvP manager = SceneManager.Instance as SceneManagerPvP;
					manager.EnterDuelMode();
					paramSample.Reset("PressKey");
				}
				else if (skillID == 0)
				{
					//break skills.
					realKeyPressID = 3;
					GameObject chrObj = skillCaster.m_BreakTrigger.GetBreakAttackerObject();
					// GetBreakAttackerObject must not return null here, because it is dereferenced
					// directly.
					StateAIMO objAI = chrObj.GetComponent<StateAIMO>();
					if (objAI != null && objAI.GetAttackObject() != null)
					{
						if (objAI.GetAttackObject().GetComponent<CrashPreDuelAttackMO>() != null)
						{
							// The pre-duel switch is refused while any skill state is active.
							if (GetCurrentActionSkill() != -1)
							{
								return -1;
							}

							realKeyPressID = 5;
							SceneManagerPvP manager = SceneManager.Instance as SceneManagerPvP;
							manager.EnterDuelMode();
							paramSample.Reset("PressKey");
						}
					}
				}

				//Break success with times.
				SceneManager.Instance.m_BreakAttackCount++;
			}
			else
			{
				var manager = SceneManager.Instance as SceneManagerPvP;
				if (manager.RoundOver == false)
				{
					// Outside a break window, every key maps to skill 6 (the duel state) while the
					// round is still running.
					realKeyPressID = 6;
				}

				ATrace.Log(" SkillStateController: do normal skill:" + realKeyPressID);
			}

			paramSample.Increase("PressKey");

			// If ComboSkill, check re-enter.
			if (CurrentState is ComboSkillState)
			{
				// A positive re-enter result means the combo consumed the press; otherwise only an
				// active skill 0 may be replaced.
				int reEnter = ( CurrentState as ComboSkillState).ReEnter(realKeyPressID);
				if (reEnter > 0)
				{
					return 1;
				}

				if (GetCurrentActionSkill() != 0)
				{             
					return -1;
				}
			}
			else if (CurrentState is NormalSkillState)
			{
				if ((CurrentState as NormalSkillState).IsSkillFinished() == false)
				{
					return -1;
				}
			}

			NormalSkillState skillState = null;
			// realKeyPressID is never -1 here, so a missing key always creates a state.
			if ((statesInstanceMap.ContainsKey(realKeyPressID) == false) && (realKeyPressID != -1))
			{
				// Create new skill state instance
				skillState = NewStateInstance(realKeyPressID);
				statesInstanceMap[realKeyPressID] = skillState;
			}
			else
			{
				skillState = statesInstanceMap[realKeyPressID];
			}

			//Set machine state.
			int ret = (SetState(skillState) ? 1 : -1);
			if (ret == -1)
			{
				ATrace.Log("Do Skill Error!");
			}
			else
			{
				OnSkillStateProtected(realKeyPressID);
			}

			return ret;
		}

		/// <summary>
		/// 取消攻击保护，全局认为有些技能必须保护，但是有些技能，例如破击用 不需要
		/// </summary>		
		/// <param name="destSkillId">Destination skill identifier.</param>
		private void OnSkillStateProtected(int destSkillId)
		{
			// Skills 8 and 5 lock out further input for 1 second.
			if (destSkillId == 8)
			{
				skillInvalidateProtectTimer = 1f;
			}

			if (destSkillId == 5)
			{
				skillInvalidateProtectTimer = 1f;
			}

			if (destSkillId != 0)
			{
				skillCaster.SetPATimer(1f);
			}
		}

		/// <summary>
		/// 无任何打断或者攻击行为，皆为此状态
		/// </summary>
		public void doEmptyState(SkillAttackMO lastAttack = null, int lastSkillID = -1)
		{
			if (CurrentState == emptySkillState)
			{
				return;
			}

			var ret = SetState(emptySkillState);
			// Previous skill info is stored even when SetState fails.
			emptySkillState.SetPreviousSkillInfo(lastAttack, lastSkillID);

			if (!ret)
			{
				ATrace.LogError("SkillStateController::doEmptyState Error!");
			}
		}

		#endregion

		/// <summary>
		/// Update logic busines.
		/// </summary>
		public void OnUpdate()
		{
			// The timer keeps decreasing below zero without a floor; any value at or below 0
			// allows skills.
			skillInvalidateProtectTimer -= Time.deltaTime;

			if (CurrentState != null)
			{
				CurrentState.OnUpdate();

				paramSample.Accumulate("PressKey", Time.deltaTime, 1.0f);

				// Update pressing time.
				var state = CurrentState as NormalSkillState;
				if (state != null && state.currentSkillID == 6)
				{
					var pressTime = paramSample.Query("PressKey");
					if (pressTime > 0f)
					{
						// Press time is clamped to between 0.30 and 0.45 seconds, so speed is
						// 0.45/t: for example 0.3 s gives 1.5x speed and 0.45 s gives 1x.
						var ratio = Mathf.Clamp(pressTime, 0.3f, 0.45f); //玩家按住蓄力的时间被限制在  0.30秒 - 0.45秒
						ratio = 0.45f / ratio;
						state.SetAnimationRatio(ratio);
					}
				}
			}
		}

		/// <summary>
		/// Gets the current skill state.
		/// </summary>
		/// <returns>The current skill state.</returns>
		public NormalSkillState GetCurrentSkillState()
		{
			IState currentState = CurrentState;
			return currentState as NormalSkillState;
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <returns>The new instance.</returns>
		private NormalSkillState NewStateInstance(int skillID)
		{
			NormalSkillState skillState = null;
			
			// Temp solution for instance specfic skillstate objects.
			switch(skillID)
			{
				// Keys 0 and 3 use the combo state and key 6 the duel state; all others are plain
				// skill states.
				case 0:
				case 3:
					skillState = new ComboSkillState(skillCaster, skillID, coolTables, m_CurrentAttacks);
					break;
				case 6:
					skillState = new DuelSkillState(skillCaster, skillID, coolTables, m_CurrentAttacks);
					break;
				default:
					skillState = new NormalSkillState(skillCaster, skillID, coolTables, m_CurrentAttacks);
					break;
			}
			return skillState;
		}

		/// <summary>
		/// Determines whether the current combo state is in a break combo.
		/// </summary>
		/// <returns><c>true</c> if the current combo state is in a break combo; otherwise, <c>false</c>.</returns>
		public bool InBreakCombo()
		{
			ComboSkillState state = CurrentState as ComboSkillState;
			if (state != null)
			{
				return state.InBreakCombo();
			}
			return false;

		}

		/// <summary>
		/// Gets the current action skill.
		/// </summary>
		/// <returns>The current action skill.</returns>
		public int GetCurrentActionSkill()
		{
			var skill = GetCurrentSkillState();
			if (skill != null)
			{
				return skill.currentSkillID;
			}

			return -1;
		}
	}
}
