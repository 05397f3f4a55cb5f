/*
 * Pause overlay. Enabling it starts a slow motion through StartSlowMotion(0) and mutes sound, and
 * disabling it stops that slow motion and unmutes. OnPauseGame opens the menu only during live
 * play. OnResumeGame replaces the menu with a countdown that runs on real time and hides the whole
 * object when it finishes. OnQuit records the exit, then loads the main UI.
 */
using UnityEngine;

public class PauseGameUI : MonoBehaviour
{
    public int m_CountDownSeconds = 3;
    public UILabel m_CountDown;
    public GameObject m_Container;

    private int m_SlowMotionID;
    private float m_CountDownStartTime;

    private void OnEnable()
    {
        // If an id from an earlier enable is still stored, that slow motion is stopped before a
        // new one starts.
        if (m_SlowMotionID != 0)
        {
            SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
        }
        m_SlowMotionID = SceneManager.Instance.StartSlowMotion(0);
        
        // 关闭音效
        SoundManager.IncrementMuteCounter();
    }

    private void OnDisable()
    {
        SceneManager.Instance.StopSlowMotion(m_SlowMotionID);
        
        // 开启音效
        SoundManager.DecrementMuteCounter();
    }

    private void Update()
    {
        if (m_CountDown.gameObject.activeSelf)
        {
            // Uses real time so the countdown runs during slow motion. With 3 s, at 0.4 s it shows
            // ceil(2.6)=3, and at 2.1 s it shows 1. Past 3 s the object is hidden, which triggers
            // OnDisable.
            float delta = Time.realtimeSinceStartup - m_CountDownStartTime;
            if (delta > m_CountDownSeconds)
            {
                m_CountDown.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
            else
            {
                m_CountDown.text = Mathf.CeilToInt(m_CountDownSeconds - delta).ToString();
            }
        }
    }

    public void OnPauseGame()
    {
        // Does nothing if the player is dead, the entrance has not finished, the scene is exiting,
        // or a summary window is open.
        if (CharacterController2D.Instance.IsAlived() && SceneManager.Instance.IsEntranceCompleted() 
            && !SceneManager.Instance.IsExiting() && !UIInterface.Instance.IsSummaryWindowShow())
        {
            gameObject.SetActive(true);
            m_Container.gameObject.SetActive(true);
            m_CountDown.gameObject.SetActive(false);
        }
    }

    public void OnResumeGame()
    {
        // Acts only while the menu is visible, so a second resume during the countdown does not
        // restart it.
        if (m_Container.activeSelf)
        {
            m_Container.SetActive(false);
            m_CountDownStartTime = Time.realtimeSinceStartup;
            m_CountDown.gameObject.SetActive(true);
            m_CountDown.text = m_CountDownSeconds.ToString();
        }
    }

    public void OnQuit()
    {
        if (SceneManager.Instance is SceneManagerInfinite)
        {
            // Infinite scenes send the extracted prop list through an op. Other scenes build a
            // level title and pass it to DCLevels.fail.
            var list = RootScene.PropBuffItemContainer.GetExtractedList();

            var opPropUse = new IxvaZo.OpInfinitePropUse(list);
			opPropUse.Execute();
        }
        else
        {
			// 统计
			int activeFieldId = IxvaZo.Player.Ins.Session.ActiveField.ProtoID;
			FendaTix.BattleField field = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>(activeFieldId);
			if (field != null)
			{
				// For example, ProtoID 12 named Cave in hard mode gives Hard_12_Cave. Modes not
				// listed keep 12_Cave.
				string levelTitle = field.ProtoID + "_" + field.Name;
				switch (field.InGameSceneMode)
				{
				case SceneMode.eCoinTraining:
					levelTitle = "CoinTraining_" + levelTitle;
					break;
				case SceneMode.eEquipTraining:
					levelTitle = "EquipTraining_ " + levelTitle;
					break;
				case SceneMode.eGemTraining:
					levelTitle = "GemTraining_" + levelTitle;
					break;
				case SceneMode.eBattleNormal:
					levelTitle = "Normal_" + levelTitle;
					break;
				case SceneMode.eBattleHard:
					levelTitle = "Hard_" + levelTitle;
					break;
				}
				DCLevels.fail (levelTitle, "QuitGame");
			}
        }

        // Hiding the object first runs OnDisable, which stops the slow motion and unmutes sound
        // before the scene load begins.
        gameObject.SetActive(false);
        SceneManager.Instance.NewBackgroundSound(null, 0, 0.2f);

        PageManager.s_ReturnPage = PageManager.SpecialReturnPage.Original;
        PageManager.s_ReturnFromBattle = true;
        RedirectScene.LoadLevel(RedirectScene.SceneName.MainUI, 1f);
    }
}
