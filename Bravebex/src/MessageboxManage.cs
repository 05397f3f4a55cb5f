using UnityEngine;

/// <summary>
/// Holds the game's one message box: MainEntry offers it each object of its sequence, and the
/// first with a MessageBox is kept across scene loads. Pages show it through Instance.
/// </summary>
public class MessageboxManage
{
	private static MessageboxManage s_Instance;
	private MessageBox m_MessageBox;

	public static MessageboxManage Instance
	{
		get
		{
			if(s_Instance == null)
				s_Instance = new MessageboxManage();
			return s_Instance;
		}
	}

	/// <summary>
	/// Returns true when o holds a MessageBox, which then becomes the box.
	/// </summary>
	public bool SetMessagebox(GameObject o)
	{
		MessageBox box = o.GetComponent<MessageBox>();
		if(box == null)
			return false;

		m_MessageBox = box;
		Object.DontDestroyOnLoad(o);
		box.Hide();
		return true;
	}

	public void ShowOK(string msg, EventDelegate onOK, MessageBox.TitleMode tMode)
	{
		m_MessageBox.ShowOK(msg, onOK, tMode);
	}

	public void ShowYesNo(string msg, string yesText, string noText, EventDelegate onYes, MessageBox.TitleMode tMode)
	{
		m_MessageBox.ShowYesNo(msg, yesText, noText, onYes, tMode);
	}

	public void ShowYesNo(string msg, string yesText, string noText, EventDelegate onYes, EventDelegate onNo, MessageBox.TitleMode tMode)
	{
		m_MessageBox.ShowYesNo(msg, yesText, noText, onYes, onNo, tMode);
	}

	public void Hide()
	{
		m_MessageBox.Hide();
	}

	/// <summary>
	/// Takes a shown box off the screen before a scene change, so it doesn't block the input of
	/// the next scene.
	/// </summary>
	public void CleanMessagebox()
	{
		if(m_MessageBox != null && m_MessageBox.IsShow())
			m_MessageBox.Hide();
	}
}
