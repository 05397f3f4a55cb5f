using UnityEngine;
using System.Collections;

/// <summary>
/// The loading screen. Each scene load makes its own copy; the bar's value is kept in a static
/// between copies (SaveState/LoadState), so a load over several scenes fills one bar.
/// </summary>
public class LoadingUI : MonoBehaviour
{
	public UIProgressBar m_ProgressBar;
	public UIWidget m_Widget;
	public UILabel m_TipLabel;
	public string[] m_LevelTips;		// by RedirectScene.SceneName
	public float m_FadeTime = 0.5f;

	private static float s_SavedProgress;
	private float m_Start;
	private float m_Scale = 1.0f;

	/// <summary>
	/// Part of the bar that this copy fills; the next copy fills the rest after LoadState.
	/// </summary>
	public void ProgressScale(float scale)
	{
		m_Scale = scale;
	}

	public void LoadingLevel(RedirectScene.SceneName name)
	{
		m_Start = 0;
		Progress(0);
		if(m_TipLabel != null && (int)name < m_LevelTips.Length)
			m_TipLabel.text = m_LevelTips[(int)name];
	}

	public void Progress(float progress)
	{
		m_ProgressBar.value = m_Start + progress * m_Scale;
	}

	public void SaveState()
	{
		s_SavedProgress = m_ProgressBar.value;
	}

	public void LoadState()
	{
		m_Start = s_SavedProgress;
		m_Scale = 1.0f - m_Start;
		m_ProgressBar.value = m_Start;
	}

	/// <summary>
	/// Fades the screen out, then destroys it and calls onComplete.
	/// </summary>
	public void Fade(EventDelegate.Callback onComplete)
	{
		StartCoroutine(DoFade(onComplete));
	}

	IEnumerator DoFade(EventDelegate.Callback onComplete)
	{
		for(float t = 0; t < m_FadeTime; t += Time.unscaledDeltaTime)
		{
			m_Widget.alpha = 1.0f - t / m_FadeTime;
			yield return null;
		}
		m_Widget.alpha = 0;
		Destroy(gameObject);
		if(onComplete != null)
			onComplete();
	}
}
