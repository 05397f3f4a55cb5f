/*
 * Listens for the Escape key, which is the Android back button, and shows a yes/no quit box.
 * During play it first freezes the scene with speed-0 slow motion and mutes sound, keeping the
 * slow-motion id so OnContinue can undo exactly that pause. Yes reports extracted prop buffs in
 * infinite mode, resumes, logs out and quits; No only resumes.
 */
using UnityEngine;
using IxvaZo;

public class ExitGameForAndroid : MonoBehaviour
{
    public string m_title;
    public string m_message;
    public string m_yesText;
    public string m_noText;

    private bool m_isShowExit;
    private int slowMotionID;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // m_isShowExit stops repeated presses from stacking more slow-motion and mute requests
            // while the box is open.
            if (SceneManager.Instance != null && !m_isShowExit && SceneManager.Instance.IsPlaying())
            {
                slowMotionID = SceneManager.Instance.StartSlowMotion(0f);
                SoundManager.IncrementMuteCounter();
                m_isShowExit = true;
            }

            MessageboxManage.Instance.ShowYesNo(m_message, m_yesText, m_noText,
                new EventDelegate(OnExit), new EventDelegate(OnContinue), MessageBox.TitleMode.Notice);
        }
        
    }

    void OnExit()
    {
        // In infinite mode, extracted prop buffs are sent in an OpInfinitePropUse before the app
        // quits.
        if (SceneManager.Instance != null && SceneManager.Instance is SceneManagerInfinite)
        {       
            var removeProps = RootScene.PropBuffItemContainer.GetExtractedList();
            var op = new OpInfinitePropUse(removeProps);
            op.Execute();
        }

        // Undoes the pause and the mute first, so their counters are balanced before the app
        // quits.
        OnContinue();
        DCAccount.logout();
        Debug.Log("Application Quit");
        m_isShowExit = false;
        Application.Quit();
    }

    void OnContinue()
    {
        Debug.Log("Application Continue");
        if (m_isShowExit && SceneManager.Instance != null)
        {
            SceneManager.Instance.StopSlowMotion(slowMotionID);
            SoundManager.DecrementMuteCounter();
        }
        m_isShowExit = false;
    }
}
