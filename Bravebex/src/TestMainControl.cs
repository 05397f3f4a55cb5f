/*
 * Wires the control UI buttons to the local character and keeps the HUD in sync with it. Start
 * looks up a ControlUIManager on the same object and registers press-down handlers that send jump
 * and the four skills to CharacterController2D. Each handler does nothing when no character
 * exists. While the scene is playing, Update pushes each skill's cooldown progress, the power bar,
 * the score and the blood bar target to the UI on every frame.
 */
using UnityEngine;

public class TestMainControl : MonoBehaviour {

    enum SkillEnum
    {
        eSweep = (int)SkillType.Sweep,
        eJet = (int)SkillType.Jet,
        eSprint = (int)SkillType.Sprint,
        eSpecial = (int)SkillType.Special,
    }

    ControlUIManager controlUIManager;

    void Start()
    {
        controlUIManager = GetComponent<ControlUIManager>();

        // Without a manager on this object, no buttons get handlers.
        if (null == controlUIManager)
        {
            return;
        }

        controlUIManager.SetOnPressDownCallback(ControlUIManager.ButtonType.eBtn_Sweep, TestBtnSweep);
        controlUIManager.SetOnPressDownCallback(ControlUIManager.ButtonType.eBtn_Jump, TestBtnJump);
        controlUIManager.SetOnPressDownCallback(ControlUIManager.ButtonType.eBtn_Sprint, TestBtnSprint);
        controlUIManager.SetOnPressDownCallback(ControlUIManager.ButtonType.eBtn_Jet, TestBtnJet);
        controlUIManager.SetOnPressDownCallback(ControlUIManager.ButtonType.eBtn_Special, TestBtnSpecial);
    }
    
    void TestBtnJump(GameObject go)
    {
        if (CharacterController2D.Instance != null)
        {
            CharacterController2D.Instance.DoJump(true);
        }
    }

    void TestBtnSweep(GameObject go)
    {
        if (CharacterController2D.Instance != null)
        {
            CharacterController2D.Instance.DoSkill(SkillType.Sweep);
        }
    }

    void TestBtnSprint(GameObject go)
    {
        if (CharacterController2D.Instance != null)
        {
            // Sprint needs a full power bar and spends all of it: with a PowerMax of 100 it fires
            // only at a PowerCur of 100 or more and then resets PowerCur to 0.
            if (CharacterController2D.Instance.m_BattleData.PowerCur >= CharacterController2D.Instance.m_BattleData.PowerMax)
            {
                CharacterController2D.Instance.DoSkill(SkillType.Sprint);
                CharacterController2D.Instance.m_BattleData.PowerCur = 0f;
            }
        }
    }

    void TestBtnSpecial(GameObject go)
    {
        if (CharacterController2D.Instance != null)
        {
            CharacterController2D.Instance.DoSkill(SkillType.Special);
        }
    }

    void TestBtnJet(GameObject go)
    {
        if (CharacterController2D.Instance != null)
        {
            CharacterController2D.Instance.DoSkill(SkillType.Jet);
        }
    }
    
    void Update()
	{
        CharacterController2D characterController2D = CharacterController2D.Instance;
        if (SceneManager.Instance.IsPlaying() && characterController2D != null)
        {
            // Each button gets max minus current count-down: with a max of 5 and a current value
            // of 2, it gets 3 of 5.
            float sweepCDNow = characterController2D.GetMaxCountDown(SkillType.Sweep) - characterController2D.GetCurCountDown(SkillType.Sweep);
            float jetCDNow = characterController2D.GetMaxCountDown(SkillType.Jet) - characterController2D.GetCurCountDown(SkillType.Jet);
            float sprintCDNow = characterController2D.GetMaxCountDown(SkillType.Sprint) - characterController2D.GetCurCountDown(SkillType.Sprint);
            float specialCDNow = characterController2D.GetMaxCountDown(SkillType.Special) - characterController2D.GetCurCountDown(SkillType.Special);


            controlUIManager.UpdateCDTime(ControlUIManager.ButtonType.eBtn_Sweep, sweepCDNow, characterController2D.GetMaxCountDown(SkillType.Sweep));
            controlUIManager.UpdateCDTime(ControlUIManager.ButtonType.eBtn_Jet, jetCDNow, characterController2D.GetMaxCountDown(SkillType.Jet));
            controlUIManager.UpdateCDTime(ControlUIManager.ButtonType.eBtn_Sprint, sprintCDNow, characterController2D.GetMaxCountDown(SkillType.Sprint));
            controlUIManager.UpdateCDTime(ControlUIManager.ButtonType.eBtn_Special, specialCDNow, characterController2D.GetMaxCountDown(SkillType.Special));
            // Jump is always reported as complete, 1 of 1.
            controlUIManager.UpdateCDTime(ControlUIManager.ButtonType.eBtn_Jump, 1.0f, 1.0f);

            // Uses the same PowerCur and PowerMax pair that the sprint handler checks and resets.
            controlUIManager.SetAngleBar(characterController2D.m_BattleData.PowerCur, characterController2D.m_BattleData.PowerMax);
            controlUIManager.SetScores((int)SceneManager.Instance.m_TotalScore);
            // The target is set again on every frame rather than once.
            controlUIManager.BloodBar.SetTarget(CharacterController2D.Instance);
        }
	}
	

}
