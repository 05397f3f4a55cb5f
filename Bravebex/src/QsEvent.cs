/*
 * Carries a packet ID that packs a module type into the high 16 bits and a command into the low
 * 16, and lists the ID constants for system and network events.
 */
using UnityEngine;

public class QsEvent {

	public int eventID;

	public int packNo = 30;

	public QsEvent()
	{

	}

	public void SetPacketID(int modelType, int cmdID)
	{
		this.eventID = 0;
		// modelType 1 with cmdID 4 gives 0x00010004; bits above the low 16 of either argument are
		// dropped.
		this.eventID |= (modelType & 0xFFFF) << 16;
		this.eventID |= (cmdID & 0xFFFF);
	}

	// 获得封包的ID
	public int GetPacketID()
	{
		return this.eventID;
	}

	// 获得模块类型
	public int GetModelType()
	{
		// The mask is an unsigned literal, so the AND is done in long and the result stays in
		// 0..65535 even when eventID's high bit is set.
		return (int)((this.eventID & 0xFFFF0000) >> 16);
	}

	// 获得命令ID
	public int GetPackCmd()
	{
		return this.eventID & 0xFFFF;
	}

}

public class QsEventType
{
	/// <summary>
	/// Module and command numbers reuse small values: SYSTEM_EVENT serves as a module, while the
	/// heart-beat constants serve as commands within it.
	/// </summary>
	public const int DEFAULT_EVENT_MIN = 0;      // 默认事件，从0~99
	public const int SYSTEM_EVENT = 1;     // 系统事件定义
	public const int DEFAULT_EVENT_MAX = 99;
	public const int USER_EVENT_MIN = 100;       // 自定义事件从 100~9999


	public const int GROUP_NETWORK_MIN = 0;            // 网络组件消息ID定义从0~999
	public const int REQ_GROUP_SERVER = 1;             // 请求数据组服务器地址
	public const int RSP_GROUP_SERVER = 2;             // 响应数据组服务器地址

	public const int REQ_HEART_BEAT = 3;              // 发送心跳包
	public const int RSP_HEART_BEAT = 4;              // 响应心跳包


}
