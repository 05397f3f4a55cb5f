/*
 * Routes server push packets: a null pack is ignored, the force-relogin command goes to
 * PushMsgHandler, and any other command is dropped.
 */
using UnityEngine;

public class PushMsgManage {
	private readonly PushMsgHandler pushMsgHandle = new PushMsgHandler();
	private void PushMsgHandler() { }

	/// <summary>
	/// 消息处理
	/// </summary>
	public void HandlePushMsg(QsEvent pack)
	{
		if (pack == null)
		{
			return;
		}


		if(pack.GetPackCmd() == (int)PackCmd.eNotifyForceRelog)
		{
			PushMsgPack.ForceReLogin recovery = (PushMsgPack.ForceReLogin)pack;
			pushMsgHandle.ForceReLogin((PushMsgPack.ForceReLoginType) recovery.type);
		}
		else
		{

		}


	}
}
