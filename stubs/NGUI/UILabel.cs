// Stand-in of the NGUI plug-in: UILabel, a widget showing text. Text is measured, not drawn: a
// character is fontSize wide (half that for ASCII) and a line fontSize high.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public int fontSize = 16;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public bool supportEncoding = true;
	public Color effectColor = Color.black;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	string mText = "";
	Vector2 mPrintedSize;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			ProcessText();
		}
	}

	public Vector2 printedSize { get { return mPrintedSize; } }

	/// <summary>Measures the text; a label that resizes itself takes the measured size.</summary>
	public void ProcessText()
	{
		string shown = supportEncoding ? Regex.Replace(mText, @"\[([0-9A-Fa-f]{6}|-)\]", "") : mText;
		string[] lines = shown.Split('\n');
		float w = 0f;
		foreach (string line in lines)
		{
			float lw = 0f;
			foreach (char ch in line) lw += ch < 128 ? fontSize * 0.5f : fontSize;
			w = Mathf.Max(w, lw);
		}
		mPrintedSize = new Vector2(w, lines.Length * fontSize);
		if (overflowMethod == Overflow.ResizeFreely) width = Mathf.CeilToInt(w);
		if (overflowMethod == Overflow.ResizeFreely || overflowMethod == Overflow.ResizeHeight) height = Mathf.CeilToInt(mPrintedSize.y);
	}
}
