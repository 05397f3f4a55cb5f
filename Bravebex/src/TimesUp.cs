/*
 * Shows a time-up banner and then opens the summary. Start begins slow motion, keeps its ID and
 * stops looping sounds. Update waits on unscaled time; after m_Duration it opens the summary
 * window, stops that slow motion and clears the ID so this happens once. Show picks one of three
 * banner sprites by mode and, in some modes, sets the character's life to zero.
 */
using UnityEngine;

public class TimesUp : MonoBehaviour
{
    public UISprite m_Type1;
    public UISprite m_Type2;
    public UISprite m_Type3;
    
    public float m_Duration = 1f;

    float m_StartTime;

    int m_SlowMotionID;

    void Start()
    {
        m_SlowMotionID = SceneManager.Instance.StartSlowMotion(0f);
        // Unscaled time keeps the countdown independent of the time scale.
        m_StartTime = Time.unscaledTime;
        SoundManager.StopAllLoopButBGM(0.2f);
    }

    void Update()
    {
        // TimesUpを表示して1秒後にupload＆リザルト画面へ遷移
        if (m_SlowMotionID != 0)
        {
            if (Time.unscaledTime - m_StartTime > m_Duration)
            {
                UIInterface.Instance.ShowSummaryWindow();
                SceneManager.Instance.StopSlowMotion(m_SlowMotionID);

                // Zero marks the change of screen as done, so later updates do nothing.
                m_SlowMotionID = 0;
            }
        }
    }

    public void Show(bool husongMode)
    {
        m_Type1.gameObject.SetActive(false);
        m_Type2.gameObject.SetActive(false);
        m_Type3.gameObject.SetActive(false);
        
        // husongMode takes precedence over the scene mode.
        if (husongMode)
        {
            CharacterController2D.Instance.m_BattleData.LifeCur = 0;
            m_Type3.gameObject.SetActive(true);
        }
        else if (RootScene.CurrentSceneMode == SceneMode.eCoinTraining || RootScene.CurrentSceneMode == SceneMode.eGemTraining)
        {
            m_Type1.gameObject.SetActive(true);
        }
        else if (RootScene.CurrentSceneMode == SceneMode.eEquipTraining)
        {
            //メモ ： 本来はここを通らないが、クライアントでトレーニング時にHPを減らす処理？をどうするのか検討を要する為通す
            m_Type1.gameObject.SetActive(true);
        }
        else
        {
            // All remaining modes also set life to zero and show the second banner; only the
            // training branches leave life as it is.
            CharacterController2D.Instance.m_BattleData.LifeCur = 0;
            m_Type2.gameObject.SetActive(true);
        }

        gameObject.SetActive(true);
    }
}
