// Stand-in of the NGUI plug-in: UIRect and UIWidget, the base of every label, sprite and texture.
// Nothing draws: a widget holds its size, colour, depth and pivot, and works out its corners from them.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// NGUI rebuilds anchors and geometry here; this stand-in works corners out when they are read.
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth = 0;
	public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);
	public Vector4 border { get; set; }
	public Texture mainTexture { get; set; }

	int mWidth = 100;
	int mHeight = 100;

	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Nothing is drawn, so there is no geometry to rebuild.
	public void MarkAsChanged() { }

	/// <summary>Takes the size of the widget's texture, when it has one.</summary>
	public void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) SetDimensions(tex.width, tex.height);
	}

	/// <summary>Bottom-left, top-left, top-right, bottom-right, around the widget's own position (its pivot is the centre).</summary>
	public Vector3[] localCorners
	{
		get
		{
			float x0 = -0.5f * mWidth;
			float y0 = -0.5f * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	/// <summary>The local corners placed in the world by the widget's position and scale (rotation is not applied).</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Vector3 pos = transform.position;
			Vector3 s = transform.lossyScale;
			for (int i = 0; i < 4; ++i) c[i] = pos + new Vector3(c[i].x * s.x, c[i].y * s.y, c[i].z * s.z);
			return c;
		}
	}
}
