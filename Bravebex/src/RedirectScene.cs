/*
 * Loads a target scene through an intermediate "Redirect" scene. LoadLevel stores the target and
 * progress scale in static fields and switches to Redirect. The RedirectScene there shows a
 * loading UI, frees unused assets, and loads the target asynchronously. Activation is held back
 * until the bar has been shown full and its state saved.
 */
using UnityEngine;
using System.Collections;
using System;

public class RedirectScene : MonoBehaviour
{
    public enum SceneName
    {
        MainUI,
        MainGame,
        Login,
    }

    public LoadingUI m_LoadingUI;

    /// <summary>
    /// Static so the values survive the switch between LoadLevel and this component's Awake in the
    /// Redirect scene.
    /// </summary>
    private static SceneName m_LevelName;
    private static float m_ProgressScale;
    private LoadingUI m_LoadingUIInst;

    public static void LoadLevel(SceneName name, float progressScale = 1.0f)
    {
        m_LevelName = name;
        m_ProgressScale = progressScale;
        
        //非常重要，如果不清除。将会导致UI的输入层阻挡
        MessageboxManage.Instance.CleanMessagebox();
		Application.LoadLevel("Redirect");
	}

    private void Awake()
    {
        m_LoadingUIInst = (Instantiate(m_LoadingUI.gameObject) as GameObject).GetComponent<LoadingUI>();
        m_LoadingUIInst.name = m_LoadingUI.name;
        m_LoadingUIInst.ProgressScale(m_ProgressScale);
        m_LoadingUIInst.LoadingLevel(m_LevelName);
    }

    void Start()
    {
        StartCoroutine(LoadDirect());
    }

    IEnumerator LoadDirect()
    {
		Resources.UnloadUnusedAssets();
		GC.Collect();

        // Restores normal time in case the previous scene left it paused or slowed.
        Time.timeScale = 1.0f;
		yield return new WaitForSeconds(0.2f);

        if(m_LevelName == SceneName.MainGame)
        {
            IndirectReference.InitializeBundle();
        }
		
		MessageboxManage.Instance.CleanMessagebox();
		// The scene name comes from the enum's ToString, so each SceneName member must match a
		// scene name in the build.
		AsyncOperation op = Application.LoadLevelAsync(m_LevelName.ToString());
		op.allowSceneActivation = false;
		// With allowSceneActivation false, Unity's progress stops at 0.9 and isDone stays false,
		// so the 0.9 test is what ends this loop.
		while (!op.isDone && op.progress < 0.9f)
		{
			m_LoadingUIInst.Progress(op.progress);
            m_LoadingUIInst.SaveState();
			yield return new WaitForEndOfFrame();
		}
		
		m_LoadingUIInst.Progress(1.0f);
        m_LoadingUIInst.SaveState();
		yield return new WaitForEndOfFrame();
		
		op.allowSceneActivation=true;
    }
}
