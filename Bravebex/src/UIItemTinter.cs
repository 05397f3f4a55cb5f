using UnityEngine;

/// <summary>
/// Tints an item's widgets while IsEnabled (e.g. a star description not yet reached), and gives
/// them back their own colours when it is turned off.
/// </summary>
public class UIItemTinter : MonoBehaviour
{
	public UIWidget[] m_Widgets;
	public Color m_TintColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private Color[] m_Colors;
	private bool m_Enabled;

	public bool IsEnabled
	{
		get { return m_Enabled; }
		set
		{
			if (m_Colors == null)
			{
				m_Colors = new Color[m_Widgets.Length];
				for (int i = 0; i < m_Widgets.Length; i++)
					m_Colors[i] = m_Widgets[i].color;
			}
			m_Enabled = value;
			for (int i = 0; i < m_Widgets.Length; i++)
				m_Widgets[i].color = value ? m_Colors[i] * m_TintColor : m_Colors[i];
		}
	}
}
