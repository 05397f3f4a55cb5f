/*
 * Shows a modal message with either one OK button or a Yes/No pair, and runs the callback stored
 * for the button the user presses. Each Show call activates the object, sets the mode, lays out
 * the text and stores the callbacks. Each click handler checks the mode, hides the box and then
 * executes its callback, so a click on a button that does not belong to the current mode does
 * nothing.
 */
using UnityEngine;

public class MessageBox : MonoBehaviour 
{
	public enum Mode
	{
		OK,
		YesOrNo
	}
	
	public enum TitleMode
	{
		Notice,
		Warning,
	}
	
	public UILabel m_Text;
	public UILabel m_YesText;
	public UILabel m_NoText;
	public UIWidget	m_Background;
	public GameObject m_YesButton;
	public GameObject m_NoButton;
	public GameObject m_OKButton;
	public UILabel m_Title;
	public string[] m_TitleModes = {"Notice" ,"Warning" };
	
	public void OnYesClicked()
	{
		if(m_Mode == MessageBox.Mode.YesOrNo)
		{
			Hide();
			// Both Yes and No callbacks are cleared after running, so a later call must supply new
			// ones; nothing is cleared when OnYes is null.
			if(OnYes != null)
			{
				OnYes.Execute();
				OnYes = null;
				OnNo = null;
			}
		}
	}
	
	public void OnNoClicked()
	{
		if(m_Mode == MessageBox.Mode.YesOrNo)
		{
			Hide();
			if(OnNo != null)
			{
				OnNo.Execute();
				OnYes = null;
				OnNo = null;
			}
		}
	}
	
	public void OnOKClicked()
	{
		if(m_Mode == MessageBox.Mode.OK)
		{
			Hide();
			if(OnOK != null)
			{
				OnOK.Execute();
			}
		}
	}
	
	private EventDelegate OnOK;
	private EventDelegate OnYes;
	private EventDelegate OnNo;
	
	private TitleMode m_titleMode;
	private Mode m_Mode;
	private bool m_Show;
	
	void SetTitleMode(TitleMode tMode)
	{
		int iTempt = (int) tMode;
		// The write is skipped when the requested mode equals the stored one or its index falls
		// outside m_TitleModes, which leaves the current title text.
		if(m_Title != null && tMode != m_titleMode && iTempt < m_TitleModes.Length)
		{
			m_Title.text = m_TitleModes[iTempt];
			m_titleMode = tMode;
		}
	}
	
	public void ShowOK(string msg , EventDelegate onOK , TitleMode tMode = TitleMode.Notice)
	{
		this.gameObject.SetActive(true);
		
		m_Mode = Mode.OK;
		// The label may first grow to the text's natural width so ProcessText can measure it. A
		// width under 440 is then set to 440 with shrinking enabled, so short messages still fill
		// that minimum width.
		m_Text.overflowMethod = UILabel.Overflow.ResizeFreely;
		m_Text.text = Utilities.BreakLine(msg, 50); ;
		m_Text.ProcessText();
		
		if(m_Text.width < 440) {
			m_Text.overflowMethod = UILabel.Overflow.ShrinkContent;
			m_Text.width = 440;
		}
		
		m_YesButton.SetActive(false);
		m_NoButton.SetActive(false);
		m_OKButton.SetActive(true);
		m_Show = true;
		SetTitleMode(tMode);
		OnOK = onOK;
	}
	
	public void ShowYesNo(string msg,string yesText,string noText,EventDelegate onYes , TitleMode tMode = TitleMode.Notice)
	{
		this.gameObject.SetActive(true);
		
		m_Mode = Mode.YesOrNo;
		m_Text.overflowMethod = UILabel.Overflow.ResizeFreely;
		m_Text.text = Utilities.BreakLine(msg, 50); ;
		m_Text.ProcessText();
		if(m_Text.width < 440) {
			m_Text.overflowMethod = UILabel.Overflow.ShrinkContent;
			m_Text.width = 440;
		}
		m_YesText.text = yesText;
		m_NoText.text = noText;
		m_YesButton.SetActive(true);
		m_NoButton.SetActive(true);
		m_OKButton.SetActive(false);
		m_Show = true;
		SetTitleMode(tMode);
		OnYes = onYes;
		// The single-callback overload clears OnNo, so pressing No only hides the box.
		OnNo = null;
	}
	
	/// <summary>
	/// This overload sets OnNo after the shared setup; the other one clears OnNo.
	/// </summary>
	public void ShowYesNo(string msg,string yesText,string noText,EventDelegate onYes,EventDelegate onNo,TitleMode tMode = TitleMode.Notice)
	{
		ShowYesNo(msg, yesText, noText, onYes , tMode);
		OnNo = onNo;
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
		m_Show = false;
	}
	
	public bool IsShow()
	{
		return m_Show;
	}
}
