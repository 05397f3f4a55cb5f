// Stand-in of the NGUI plug-in: UIPanel, the draw-order and clipping container of widgets.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public int depth = 0;
	// How far the clipped view is scrolled; moving the panel by d moves this by -d (see UIScrollView).
	public Vector2 clipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	// Nothing is drawn, so there are no draw calls to rebuild.
	public void SetDirty() { }
}
