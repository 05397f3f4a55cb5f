/*
 * Nickname dialog shown during account registration in the lobby. On enable it pre-fills an
 * open-platform nickname or a random name and hides the lobby progress label. OK checks the name
 * locally (empty, blocked words) before sending a RegisterOp through the lobby page. RegisterDone
 * maps the server's return code to one of the inspector-set messages. On success it clears the
 * input, closes the box and asks the lobby to sync data.
 */
using UnityEngine;

using IxvaZo;

public class RegisterBox : MonoBehaviour
{
	public AccountLobbyPage m_lobbyPage;
	public UIInput m_UIInput;
	public string m_NameEmpty = string.Empty;
	public string m_NamePingbi = string.Empty;
	public string m_NameExists = string.Empty;
	public string m_NameTooLong = string.Empty;
	public string m_NameInvalid = string.Empty;
	
	string m_Name;
	EventDelegate OnOK;
	EventDelegate OnYes;
	
	void OnEnable()
	{
		if (IxvaZo.Player.Ins.OpenInfo != null)
		{
			m_UIInput.value = IxvaZo.Player.Ins.OpenInfo.NickName;
		}
		else
		{
			m_UIInput.value = NameDataConf.Ins.RandomName();
		}

		
		m_lobbyPage.m_ProgressLabel.gameObject.SetActive(false);
	}
	
	void OnDisable()
	{
		m_lobbyPage.m_ProgressLabel.gameObject.SetActive(true);
	}
	
	public void OnRandomClicked()
	{
		string randomName = NameDataConf.Ins.RandomName();
		m_UIInput.value = randomName;
	}
	
	public void OnOKClicked()
	{
		// Trim makes whitespace-only input count as empty.
		m_Name = m_UIInput.value.Trim();
		if (m_Name == null || m_Name.Equals(string.Empty))
		{
			TipsBox.Show(m_NameEmpty, false);
			m_UIInput.value = string.Empty;
		}
		else if (PingbiDataConf.Ins.isContainsPingbici(m_Name))
		{			
			TipsBox.Show(m_NamePingbi, false);
		}
		else
		{
			var op = new IxvaZo.Player.RegisterOp(m_Name);
	        op.Execute();
            m_lobbyPage.WaitOperation(op, RegisterDone);
		}
	}
	
	public void OnCancelClicked()
	{
		gameObject.SetActive(false);
		// SetActive(false) runs OnDisable, which turns the progress label on, so it is switched
		// off again afterwards.
		m_lobbyPage.m_ProgressLabel.gameObject.SetActive(false);
		m_lobbyPage.ShowButtons(true);
	}


    /// <summary>
    /// Registers without local checks using "Guest" plus the id, e.g. 1024 gives "Guest1024".
    /// </summary>
    public void UseRandomGuestNewUserName(int playerID)
    {
        m_Name = "Guest" + playerID;
        var op = new IxvaZo.Player.RegisterOp(m_Name);
        op.Execute();
        m_lobbyPage.WaitOperation(op, RegisterDone);
    }

	/// <summary>
	/// Errors go to the lobby's common handler with this method as callback. Return code 0
	/// succeeds, codes 1 to 4 each show a matching message, and any other code shows nothing and
	/// keeps the box open.
	/// </summary>
	void RegisterDone(IOperation op)
	{
		if (op.Result.HasError)
		{
			m_lobbyPage.HandleCommonException(op, RegisterDone);
		}
		else
		{
			IxvaZo.Player.RegisterOp opw = op as IxvaZo.Player.RegisterOp;
			if (opw.m_RetCode == 0)
			{
				m_UIInput.value = string.Empty;
				gameObject.SetActive(false);
				m_lobbyPage.SyncAllData();
			}
			else if (opw.m_RetCode == 1)
			{
				TipsBox.Show(m_NameExists, false);
			}
			else if (opw.m_RetCode == 2)
			{
				TipsBox.Show(m_NameInvalid, false);
			}
			else if (opw.m_RetCode == 3)
			{
				TipsBox.Show(m_NameTooLong, false);
			}
			else if (opw.m_RetCode == 4)
			{
				TipsBox.Show(m_NamePingbi, false);
			}
		}
	}
}
