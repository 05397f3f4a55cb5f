/*
 * Adds a trailing transition bar and a thumb particle effect to an NGUI slider. Each frame
 * OnUpdate moves m_CurrentTransitionValue toward the slider's value and draws the trailing widget
 * there. On a drop the original transition widget lags behind the foreground. On a rise the two
 * widgets swap, so the new value shows at once while the old foreground grows up to it. Update
 * then plays the thumb effect while the value is at or above m_ThumbPlayValue.
 */
using UnityEngine;

/**
 * 生命钻UISlider Pro
 * 绘制底部过渡UIWidget（UISprite或UITexture）, 更新底部过渡条
 * 绘制thumb特效
 **/
public class UISliderPro : MonoBehaviour
{
	public UIWidget m_Transition;
	public UISlider m_Slider;
	/// <summary>
	/// Progress per unscaled second is the remaining gap times the up or down speed, but never
	/// below m_TransitionMinSpeed.
	/// </summary>
	public float m_TransitionSpeedDown = 10, m_TransitionSpeedUp = 10, m_TransitionMinSpeed = 1;

	public float m_ThumbPlayValue = 0.01f;
	PSController m_ThumbPS = new PSController();

	/// <summary>
	/// Starts at 0, so a slider that begins above zero animates up from empty on the first frames.
	/// </summary>
	private float m_CurrentTransitionValue;
	/// <summary>
	/// Starts true so the first settled frame turns the transition widget off.
	/// </summary>
	private bool m_Transiting = false;

	private UIWidget m_OriginalFG;
	/// <summary>
	/// Remember the original widgets, because OnUpdate swaps which one is the slider's foreground.
	/// </summary>
	private UIWidget m_OriginalTS;

	void Awake()
	{
		m_OriginalFG = m_Slider.foregroundWidget;
		m_OriginalTS = m_Transition;
		m_ThumbPS.Initialize(m_Slider.thumb.gameObject, true);
		m_Transiting = true;
	}

	void Update()
	{
		OnUpdate();

		if (m_Slider.thumb != null)
		{
			if (m_Slider.value >= m_ThumbPlayValue)
			{
				if (!m_ThumbPS.IsPlaying())
				{
					m_ThumbPS.Play();
				}
			}
			else
			{
				if (m_ThumbPS.IsPlaying())
				{
					m_ThumbPS.Stop();
				}
			}
		}
	}

	protected virtual void OnUpdate()
	{
		// Ignore transition widgets if they are not valid
		if (m_Transition == null) return;
		
		// Always move the slider bar
		float target = m_Slider.value;

		if (Mathf.Abs(m_CurrentTransitionValue - target) < 0.000001f)
		{
			if (m_Transiting)
			{
				m_Transiting = false;
				m_OriginalTS.enabled = false;
			}
			return;
		}

		if (!m_Transiting)
		{
			m_Transiting = true;
			m_OriginalTS.enabled = true;
		}

		float delta = target - m_CurrentTransitionValue;
		float sign = Mathf.Sign(delta);
		float unsignedDelta = Mathf.Abs(delta);
		// sign == 1 意味着UISlider的值在增加，启用新transition条
		if (sign > 0 &&  m_Transition == m_OriginalTS)
		{
			SetTransitionValue(target);
			// 让UISlider前景条显示transition条 并启用transition条
			UIWidget temp = m_Slider.foregroundWidget;
			m_Slider.foregroundWidget = m_Transition;
			m_Slider.ForceUpdate();
			m_Transition = temp;
			m_Transition.enabled = true;
		}

		if (sign < 0 && m_Transition != m_OriginalTS)
		{
			// On a drop, the original widgets are restored and the slider is re-applied, so the
			// foreground jumps down while the strip trails.
			m_Transition = m_OriginalTS;
			m_Transition.enabled = true;
			m_Slider.foregroundWidget = m_OriginalFG;
			m_Slider.value = target;
            m_Slider.ForceUpdate();
		}
		
		// A gap of 0.5 at a down speed of 10 moves 5 per second; a gap of 0.05 would give 0.5 but
		// is raised to the minimum of 1.
		float step = unsignedDelta * (sign > 0 ? m_TransitionSpeedUp : m_TransitionSpeedDown);
		float speed = Mathf.Max(step, m_TransitionMinSpeed);

		// Unscaled time keeps the bar moving while the game is paused with timeScale 0.
		m_CurrentTransitionValue += sign * speed * Time.unscaledDeltaTime;
		// Clamped so a large step stops at the target instead of overshooting it.
		m_CurrentTransitionValue = sign > 0 ? Mathf.Min(target, m_CurrentTransitionValue) : Mathf.Max(target, m_CurrentTransitionValue);

		SetTransitionValue(m_CurrentTransitionValue);
	}

	private void SetTransitionValue(float k)
	{
		if (isHorizontal)
		{
			m_Transition.drawRegion = isInverted ?
				new Vector4(1f - k, 0f, 1f, 1f) : new Vector4(0f, 0f, k, 1f);
		}
		else
		{
			m_Transition.drawRegion = isInverted ?
				new Vector4(0f, 1f - k, 1f, 1f) : new Vector4(0f, 0f, 1f, k);
		}
	}

	protected bool isHorizontal
	{
		get { return m_Slider.fillDirection == UIProgressBar.FillDirection.LeftToRight || m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft; }
	}
	protected bool isInverted
	{
		get { return m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft || m_Slider.fillDirection == UIProgressBar.FillDirection.TopToBottom; }
	}
}
