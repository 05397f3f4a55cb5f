/*
 * Handles a server force-relogin push by mapping its reason to an error code and showing a notice
 * whose OK button quits the application.
 */
using UnityEngine;

/// <summary>
/// 推送消息处理器
/// </summary>
public class PushMsgHandler
{
	public void OnOK()
	{
		Application.Quit();
	}

	public void ForceReLogin(PushMsgPack.ForceReLoginType eventType)
	{
		IxvaZo.QsError error = new IxvaZo.QsError();
		switch (eventType)
		{
			case PushMsgPack.ForceReLoginType.BanAccount:
				{
					error.SetError(IxvaZo.ECode.ACCOUNT_BENNED);
				}
				break;
			case PushMsgPack.ForceReLoginType.ForceDisconnect:
				{
					error.SetError(IxvaZo.ECode.SERVER_REQ_RELOGIN);
				}
				break;
			case PushMsgPack.ForceReLoginType.MultiLogin:
				{
					error.SetError(IxvaZo.ECode.PLAYER_KICKED_OUT);
				}
				break;
			case PushMsgPack.ForceReLoginType.SNError:
				{
					error.SetError(IxvaZo.ECode.SERVER_REQ_RELOGIN);
				}
				break;
			// Any unlisted reason leaves the error unset, but the notice is still shown.
			default:
				break;
		}

		MessageboxManage.Instance.ShowOK(error.Description, new EventDelegate(OnOK), MessageBox.TitleMode.Notice);
	}
}
