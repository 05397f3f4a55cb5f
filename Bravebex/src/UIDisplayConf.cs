/*
 * On Awake, copies the portraits, name colours and portrait names set in the inspector into the
 * UIDisplayData singleton and the player's tourist portrait. Readers only see these values after
 * that Awake has run.
 */
using UnityEngine;

public class UIDisplayConf : MonoBehaviour
{
	public UIDisplayData.PropNameColor[] m_PropNameColor;
	public Texture2D m_TouristPortrait;
	public Texture2D m_UnknownPortrait;
	public string[] PortraitNames;
	private void Awake()
    {
		IxvaZo.Player.Ins.TouristPortraitTex = m_TouristPortrait;

		UIDisplayData.Ins.m_PropNameColor = m_PropNameColor;
		UIDisplayData.Ins.m_TouristPortrait = m_TouristPortrait;
		UIDisplayData.Ins.m_UnknownPortrait = m_UnknownPortrait;
		UIDisplayData.Ins.PortraitNames = PortraitNames;
	}
}
