/*
 * Draws a target's life bar, split into colour layers, with a trailing transition strip, a name
 * and level label, a portrait and a buff row. Update feeds m_LastTarget back into UpdateBar every
 * frame, so the bar follows whichever target was last set. On a new target UpdateBar resets the
 * trailing value, rebinds the buff list and refreshes the static labels. It then calls UpdateData
 * for the slider and colours and UpdateTransition for the trailing strip. With no target the bar
 * drains to zero and the container hides after m_HideDelay seconds.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using System.Collections.Generic;
using System.Text;

public class BloodBar : MonoBehaviour
{
	/// <summary>
	/// Layer colours; the layer index wraps around this list, so fewer colours than layers reuse
	/// them in order.
	/// </summary>
	public List<Color> m_ColorList;

	public GameObject m_Container;
	public UISprite m_SecondBloodBar;
	public UISprite m_Portrait;
	public UISlider m_Slider;
	public UILabel m_MobName;
	public UILabel m_LevelName;
	public UILabel m_Mul;
	public UIWidget m_Transition;
	
	public BuffList m_BuffList;

	public float m_TransitionSpeed = 10.0f;
	public float m_HideDelay = 0.5f;
	public string m_DefaultPortrait = "default_mob_portrait";
	public string m_NameFormat = "Lv {0} {1}";
	public string m_LevelFormat = "Lv {0}";

	protected GroundLiveObject m_LastTarget = null;

	private StringBuilder m_StrBuilder = new StringBuilder();
	/// <summary>
	/// Trailing life in absolute life units, not a 0..1 fraction; it is reset to the target's
	/// current life when the target changes.
	/// </summary>
	private float m_CurrentTransitionValue;
	private float m_LastShowTime;
	/// <summary>
	/// Last life value applied by UpdateData; -1 guarantees the first real value is never skipped.
	/// </summary>
	private float m_LastLife = -1.0f;

	void Update()
	{
		UpdateBar(m_LastTarget);
	}
	protected void UpdateData(float cur, float max, int colorCount)
	{
		// Only a change in life triggers a refresh; a change in max or layer count alone is not
		// redrawn.
		if (m_LastLife == cur)
		{
			return;
		}
		m_LastLife = cur;
		
		// Splits max into colorCount equal layers. For max 1000, 3 layers and cur 500: each layer
		// is 333.3, colorIdx is floor(500/333.3)=1, and barValue is 166.7/333.3=0.5, so the label
		// reads "x2".
		colorCount = Mathf.Max(colorCount, 1);
		float clampValue = Mathf.Clamp(cur, 0, max);
		float colorValue = max / colorCount;
		int colorIdx = Mathf.Min(Mathf.FloorToInt(clampValue/colorValue), colorCount-1);
		// At full life Repeat would wrap back to 0, so a full bar is forced to 1 with colorIdx
		// capped at the top layer.
		float barValue = (clampValue == max) ? 1.0f : Mathf.Repeat(clampValue, colorValue) / colorValue;

		if (m_SecondBloodBar != null)
		{
			// The bar under the current layer shows the next lower layer's colour; on the bottom
			// layer there is nothing underneath, so it is hidden.
			if (colorIdx == 0)
			{
				m_SecondBloodBar.gameObject.SetActive(false);
			}
			else
			{
				m_SecondBloodBar.gameObject.SetActive(true);
				if (m_ColorList.Count > 0)
				{
					m_SecondBloodBar.color = m_ColorList[(colorIdx - 1) % m_ColorList.Count];
				}
			}
		}
		
		if (m_ColorList.Count > 0)
		{
			m_Slider.foregroundWidget.color = m_ColorList[colorIdx % m_ColorList.Count];
		}
		if (m_Mul != null)
		{
			m_Mul.text = "x" + (colorIdx + 1);
		}

		m_Slider.value = barValue;
	}
	protected void UpdateTransition(float cur, float max, int colorCount)
	{
		// Ignore transition widgets if they are not valid
		if (m_Transition == null)
			return;

		// Within 0.1 life of the real value the strip counts as caught up and is hidden.
		if (Mathf.Abs(m_CurrentTransitionValue - cur) < 0.1f)
		{
			if (m_Transition.gameObject.activeSelf)
			{
				m_Transition.gameObject.SetActive(false);
			}
			return;
		}

		if (!m_Transition.gameObject.activeSelf)
		{
			m_Transition.gameObject.SetActive(true);
		}

		colorCount = Mathf.Max(colorCount, 1);
		float targetDeltaPercentage = (cur - m_CurrentTransitionValue) / max;	// 掉血是增加速度而不是减少速度
		// The step is (cur - trailing) * deltaTime * speed, so the strip eases in exponentially.
		// From 800 toward 500 at speed 10 and deltaTime 0.02 it moves by 60 to 740.
		m_CurrentTransitionValue += targetDeltaPercentage * Time.deltaTime * m_TransitionSpeed * max;
		float displayValue = m_CurrentTransitionValue / max;
		// Maps the trailing life into the current layer. With max 1000 and 3 layers, 740 becomes
		// 0.74, wraps to 0.073 within a 0.333 layer, and scales to 0.22.
		displayValue = Mathf.Repeat(displayValue, 1f/colorCount);
		displayValue *= colorCount;
		displayValue = Mathf.Clamp01(displayValue);

		SetTransitionValue(displayValue);
	}
	protected void UpdateStaticInfo(GroundLiveObject target)
	{
		BloodBarParams param = target.m_BloodBarParams;

		if(m_Portrait != null)
		{
			// The portrait is taken from the player-wide value, not from the target.
			m_Portrait.spriteName = IxvaZo.Player.Ins.PortraitSpriteName;
		}
		
		// 更新主界面Mob立绘和名字
		if (m_MobName != null)
		{
			// Clears the reused builder so the text from the last call is not appended to.
			m_StrBuilder.Length = 0;
			// Level 0 means no level is shown. With a separate level label the level goes there;
			// otherwise it is folded into the name with m_NameFormat.
			if (param.Level != 0)
			{
				if (m_LevelName == null)
				{
					m_StrBuilder.AppendFormat(m_NameFormat, param.Level, param.Name);
					m_MobName.text = m_StrBuilder.ToString();
				}
				else
				{
					m_StrBuilder.AppendFormat(m_LevelFormat, param.Level);
					m_LevelName.text = m_StrBuilder.ToString();
					m_MobName.text = param.Name;
				}
			}
			else
			{
				m_MobName.text = param.Name;
			}
		}
	}

	public void setBloodBarColor(Color color)
	{
		m_Slider.foregroundWidget.color = color;
	}

	protected virtual void UpdateBar(GroundLiveObject target)
	{
		if (target != null)
		{
			m_LastShowTime = Time.time;
			if (!m_Container.activeSelf)
			{
				m_Container.SetActive(true);
			}
			// Static info, the buff binding and the trailing start point are refreshed only when
			// the target changes.
			if (m_LastTarget != target)
			{
				m_CurrentTransitionValue = target.m_BattleData.LifeCur;
				m_LastTarget = target;

				if(m_BuffList != null)
				{
					m_BuffList.SetBuffPool(target.GetBuffPool());
				}
				UpdateStaticInfo(target);
			}

			UpdateData(target.m_BattleData.LifeCur, target.m_BattleData.LifeMax, target.m_BloodBarParams.ColorCount);
			UpdateTransition(target.m_BattleData.LifeCur, target.m_BattleData.LifeMax, target.m_BloodBarParams.ColorCount);
		}
		else
		{
			if (m_Container.activeSelf)
			{
				// Drains the main bar to empty using a 0-of-1 life with a single layer.
				UpdateData(0.0f, 1, 1);

				if (m_BuffList != null)
				{
					m_BuffList.SetBuffPool(null);
				}

				if (m_LastTarget != null)
				{
					// The trailing strip falls toward zero on the last target's scale until the
					// container hides.
					UpdateTransition(0.0f, m_LastTarget.m_BattleData.LifeMax, m_LastTarget.m_BloodBarParams.ColorCount);
				}

				// m_LastShowTime is set only while a target exists, so hiding waits m_HideDelay
				// seconds after the last frame that had one.
				if (Time.time - m_LastShowTime > m_HideDelay)
				{
					m_Container.SetActive(false);
					m_LastTarget = null;
				}
			}
		}
	}
	public void SetTarget(GroundLiveObject target)
	{
		// Setting the same target again does nothing; Update keeps refreshing it anyway.
		if (m_LastTarget != target)
		{
			UpdateBar(target);
		}
	}
	public GroundLiveObject GetTarget()
	{
		return m_LastTarget;
	}
	public void ResetBar()
	{
		// Resetting m_LastLife forces the next UpdateData to redraw even if the life equals the
		// old value.
		m_LastTarget = null;
		m_LastLife = -1.0f;
		m_Container.SetActive(false);
	}
	private void SetTransitionValue(float k)
	{
		if (isHorizontal)
		{
			// drawRegion is left, bottom, right, top in 0..1. An inverted fill draws from 1-k to
			// the far edge, so the strip grows from the same side as the slider.
			m_Transition.drawRegion = isInverted ?
				new Vector4(1f - k, 0f, 1f, 1f) : new Vector4(0f, 0f, k, 1f);
		}
		else
		{
			m_Transition.drawRegion = isInverted ?
				new Vector4(0f, 1f - k, 1f, 1f) : new Vector4(0f, 0f, 1f, k);
		}
	}
	/// <summary>
	/// Follows the slider's fill direction so the trailing strip lines up with the foreground.
	/// </summary>
	protected bool isHorizontal
	{
		get { return m_Slider.fillDirection == UIProgressBar.FillDirection.LeftToRight || m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft; }
	}
	protected bool isInverted
	{
		get { return m_Slider.fillDirection == UIProgressBar.FillDirection.RightToLeft || m_Slider.fillDirection == UIProgressBar.FillDirection.TopToBottom; }
	}
}
