/*
 * Connects the PvP battle buttons to the host character and keeps the button displays current.
 * Start looks up a PKControlUIManager on the same GameObject and registers one press-down handler
 * for each of the five buttons. Each handler forwards to HostCharacter.Instance, either as a jump
 * or as a skill index. While the scene is playing, Update sends each skill's elapsed cooldown, the
 * power gauge and the blood bar target to that manager every frame.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;

public class PKControlEvent : MonoBehaviour
{
	/// <summary>
	/// These values are the skill indices given to DoSkill, GetMaxCountDown and GetCurCountDown.
	/// Index 3 is skipped, so eSpecial is 4, not 3.
	/// </summary>
	private enum SkillEnum
	{
		eSweep = 0,
		eJet,
		eSprint,
		eSpecial = 4
	}


	/// <summary>
	/// Set in Start from a component on the same GameObject. Update uses it without checking it.
	/// </summary>
	private PKControlUIManager PKControlUIManager;

	void Start()
	{
		PKControlUIManager = GetComponent<PKControlUIManager>();
		// Without the UI manager, no handler is registered and none of the buttons reaches the
		// character.
		if (null == PKControlUIManager) { return; }
		PKControlUIManager.SetOnPressDownCallback(PKControlUIManager.ButtonType.eBtn_Sweep, TestBtnSweep);
		PKControlUIManager.SetOnPressDownCallback(PKControlUIManager.ButtonType.eBtn_Jump, TestBtnJump);
		PKControlUIManager.SetOnPressDownCallback(PKControlUIManager.ButtonType.eBtn_Sprint, TestBtnSprint);
		PKControlUIManager.SetOnPressDownCallback(PKControlUIManager.ButtonType.eBtn_Jet, TestBtnJet);
		PKControlUIManager.SetOnPressDownCallback(PKControlUIManager.ButtonType.eBtn_Special, TestBtnSpecial);
	}

	private void TestBtnJump(GameObject go)
	{
		if (HostCharacter.Instance != null)
		{
			var scene = SceneManager.Instance as SceneManagerPvP;
			// Jump is the only handler here that checks duel mode. In duel mode a press does
			// nothing.
			if (scene.IsInDuelMode())
			{
				return;
			}

			HostCharacter.Instance.DoJump(true);
		}
	}

	private void TestBtnSweep(GameObject go)
	{
		if (HostCharacter.Instance != null)
		{
			HostCharacter.Instance.DoSkill((int)SkillEnum.eSweep);
		}
	}

	private void TestBtnSprint(GameObject go)
	{
		if (HostCharacter.Instance != null)
		{
			// Sprint needs a full power gauge. The && short-circuits, so DoSkill is only called
			// when PowerCur has reached PowerMax. The gauge is emptied only when DoSkill returns a
			// positive value, so a refused sprint leaves the gauge full.
			if(HostCharacter.Instance.m_BattleData.PowerCur >= HostCharacter.Instance.m_BattleData.PowerMax &&
				HostCharacter.Instance.DoSkill((int)SkillEnum.eSprint)>0)
			{
				HostCharacter.Instance.m_BattleData.PowerCur = 0;
			}
		}
	}

	private void TestBtnSpecial(GameObject go)
	{
		if (HostCharacter.Instance != null)
		{
			HostCharacter.Instance.DoSkill((int)SkillEnum.eSpecial);
		}
	}

	private void TestBtnJet(GameObject go)
	{
		if (HostCharacter.Instance != null)
		{
			HostCharacter.Instance.DoSkill((int)SkillEnum.eJet);
		}
	}
	
	void Update()
	{
        HostCharacter character = HostCharacter.Instance;
		// Each cooldown is turned into elapsed time as max minus remaining. For example, a 5 s
		// cooldown with 2 s left gives 3, which UpdateCDTime receives together with the max of 5.
		if (SceneManager.Instance.IsPlaying () && character != null)
		{
            // 冷却
            float sweepTime = character.GetMaxCountDown((int)SkillEnum.eSweep) - character.GetCurCountDown((int)SkillEnum.eSweep);
            float jetTime = character.GetMaxCountDown((int)SkillEnum.eJet) - character.GetCurCountDown((int)SkillEnum.eJet);
            float sprintTime = character.GetMaxCountDown((int)SkillEnum.eSprint) - character.GetCurCountDown((int)SkillEnum.eSprint);
            float specialTime = character.GetMaxCountDown((int)SkillEnum.eSpecial) - character.GetCurCountDown((int)SkillEnum.eSpecial);
            PKControlUIManager.UpdateCDTime(PKControlUIManager.ButtonType.eBtn_Sweep, sweepTime, character.GetMaxCountDown((int)SkillEnum.eSweep));
            PKControlUIManager.UpdateCDTime(PKControlUIManager.ButtonType.eBtn_Jet, jetTime, character.GetMaxCountDown((int)SkillEnum.eJet));
            PKControlUIManager.UpdateCDTime(PKControlUIManager.ButtonType.eBtn_Sprint, sprintTime, character.GetMaxCountDown((int)SkillEnum.eSprint));
            PKControlUIManager.UpdateCDTime(PKControlUIManager.ButtonType.eBtn_Special, specialTime, character.GetMaxCountDown((int)SkillEnum.eSpecial));
            // Jump has no cooldown here. Passing 1 of 1 shows its button as ready on every frame.
            PKControlUIManager.UpdateCDTime(PKControlUIManager.ButtonType.eBtn_Jump, 1, 1);   // 手动刷新
			
			// SetAngleBar also uses the ratio of these two values to enable or disable the sprint
			// button.
			PKControlUIManager.SetAngleBar(character.m_BattleData.PowerCur, character.m_BattleData.PowerMax);
			
			// The target is set again every frame, so a new HostCharacter.Instance is picked up on
			// the next frame.
			PKControlUIManager.BloodBar.SetTarget(HostCharacter.Instance);
		}
	}
}
