// Stand-in of the NGUI plug-in: UIProgressBar and UISlider. The value (0..1) shows as the draw
// region of the foreground widget, and the thumb sits at the value along the foreground.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public UIWidget foregroundWidget;
	public Transform thumb;
	public FillDirection fillDirection = FillDirection.LeftToRight;

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			ForceUpdate();
		}
	}

	/// <summary>Shows the value on the foreground widget and the thumb.</summary>
	public void ForceUpdate()
	{
		if (foregroundWidget == null) return;
		float v = mValue;
		switch (fillDirection)
		{
			case FillDirection.LeftToRight: foregroundWidget.drawRegion = new Vector4(0f, 0f, v, 1f); break;
			case FillDirection.RightToLeft: foregroundWidget.drawRegion = new Vector4(1f - v, 0f, 1f, 1f); break;
			case FillDirection.BottomToTop: foregroundWidget.drawRegion = new Vector4(0f, 0f, 1f, v); break;
			case FillDirection.TopToBottom: foregroundWidget.drawRegion = new Vector4(0f, 1f - v, 1f, 1f); break;
		}
		if (thumb != null)
		{
			Vector3[] c = foregroundWidget.worldCorners;
			bool horizontal = fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft;
			bool inverted = fillDirection == FillDirection.RightToLeft || fillDirection == FillDirection.TopToBottom;
			Vector3 start = horizontal ? Vector3.Lerp(c[0], c[1], 0.5f) : Vector3.Lerp(c[0], c[3], 0.5f);
			Vector3 end = horizontal ? Vector3.Lerp(c[2], c[3], 0.5f) : Vector3.Lerp(c[1], c[2], 0.5f);
			thumb.position = inverted ? Vector3.Lerp(end, start, v) : Vector3.Lerp(start, end, v);
		}
	}

	void Start()
	{
		ForceUpdate();
	}
}

public class UISlider : UIProgressBar
{
}
