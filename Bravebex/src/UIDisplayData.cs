/*
 * A single shared instance holds display settings filled in by UIDisplayConf. It applies name
 * colours to labels by index and maps portrait ids to sprite names.
 */
using UnityEngine;

public class UIDisplayData
{
	[System.Serializable]
	public class PropNameColor
	{
		public Color s_NameColorUpSL;			//姓名变色 + slime渐变
		public Color s_NameColorDownSL;			//姓名变色 + slime渐变
		public Color s_NameColorOutLine;			//姓名描边
	}

	public PropNameColor[] m_PropNameColor;
	public string[] PortraitNames;
	public Texture2D m_TouristPortrait;
	public Texture2D m_UnknownPortrait;
	private static readonly UIDisplayData instance = new UIDisplayData();
	public static UIDisplayData Ins
	{
		get { return instance; }
	}

	public void SetLabelColor(UILabel label, int id)
	{
		// id is not range-checked, so an id outside m_PropNameColor throws an
		// IndexOutOfRangeException.
		label.gradientTop = m_PropNameColor[id].s_NameColorUpSL;
		label.gradientBottom = m_PropNameColor[id].s_NameColorDownSL;
		label.effectColor = m_PropNameColor[id].s_NameColorOutLine;
	}
	public string GetPortraitSpriteName(int id)
	{
		if (PortraitNames == null)
		{
			return string.Empty;
		}
		// An out-of-range id, such as -1, falls back to the first name; an empty array still
		// throws here.
		if (id >= 0 && id < PortraitNames.Length)
		{
			return PortraitNames[id];
		}
		return PortraitNames[0];
	}
}
