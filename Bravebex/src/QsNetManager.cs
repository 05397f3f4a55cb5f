/*
 * Owns one transport and carries traffic between its callbacks and the caller. The transport
 * reports states and received packets through NetState and RecvPack, which only append under
 * locks. Running drains those queues and hands each item to every registered handler. Startup must
 * come first to build the pack map and transport, and ConnectHost follows; Running does nothing
 * until Startup succeeds. Running also sends a heart-beat request every heartInterval seconds and
 * lets the transport reconnect, while heart-beat replies update the ping delay instead of reaching
 * handlers.
 */
using System.Collections;
using System.Net.Sockets;
using System;
using UnityEngine;

public abstract class QsNetManager : INetOperator {
	/// <summary>
	/// Network callbacks fill each input list, and SwapArrayList empties it into its output
	/// partner, so dispatch to handlers happens outside the lock.
	/// </summary>
	protected ArrayList inputPacks; 
	protected ArrayList outputPacks;
	protected ArrayList inputPushMsgPacks;
	protected ArrayList outputPushMsgPacks;

	protected ArrayList inputStates;
	protected ArrayList outputStates;

	protected ArrayList handleList;


    /// <summary>
    /// This is compared with Time.unscaledTime, so it is in seconds; starting at 0 puts the first
    /// heart beat heartInterval seconds after the game started.
    /// </summary>
    private float lastHeartTime = 0f;
    private long heartInterval = 60;

	private PushMsgManage pushMsgManage;

	protected QsBaseNet net;

	protected QsPackObjectMap packMap;

	protected bool isStartup = false;

	protected bool isConnectHost = false;

	private long pingDelayTime;

	private string svrIP;
	private int svrPort;

	public abstract QsPackObjectMap createPackMap ();


	protected QsNetManager() {
		inputPacks = new ArrayList ();
		outputPacks = new ArrayList();
		inputPushMsgPacks = new ArrayList ();
		outputPushMsgPacks = new ArrayList();
		inputStates = new ArrayList();
		outputStates = new ArrayList();
		handleList = new ArrayList();

		pushMsgManage = new PushMsgManage ();
	}

	public bool IsEnabled() {
		return isStartup && isConnectHost;
	}

	public bool Startup (QsNetConfig config) 
	{
		// A second call returns true without rebuilding anything, even if config differs.
		if (isStartup) {
			return true;
		}

		packMap = createPackMap ();
		if (packMap == null) {
			return false;
		}
		// System heart-beat types go in before user packs, so a user pack with the same module and
		// command would make the map's Add throw.
		packMap.InitSystemEvent ();
		packMap.InitUserPack ();

		switch (config.NetModel) {
		case ENetModel.eHttpNet:
			net = new QsHttpNet();
			net.Init(this, config);
			break;
		case ENetModel.eSockeNet:
            heartInterval = config.AliveTime;
            net = new QsSocketNet();
		    // Init sees 1.5 times the period (e.g. 60 becomes 90), while heartInterval and the
		    // config keep the original value after Init returns.
		    config.AliveTime = (int)(config.AliveTime * 1.5);
			net.Init (this, config );
			config.AliveTime = (int)heartInterval;
			break;
		case ENetModel.eSockeNet2:
            heartInterval = config.AliveTime;
            net = new QsSocketNet2();
		    config.AliveTime = (int)(config.AliveTime * 1.5);
			net.Init (this, config);
			config.AliveTime = (int)heartInterval;
			break;
		}
		net.BindExtraData(config.ExtraList);

		isStartup = true;

		return true;
	}

	// 关闭网络服务
	public void Shutdown() 
	{
		if(net != null) {
			net.CloseNet();
			net = null;
		}

		isStartup = false;
		isConnectHost = false;
	}
	
	// 遍历通信队列
	public void Running() 
	{
		if (!isStartup) {
			return;
		}

		// 先处理一下网络状态
		SwapArrayList(inputStates, outputStates);
		// Every handler sees every state in arrival order; packets below are dispatched the same
		// way.
		for(int i=0; i<outputStates.Count; i++) {

			QsNetState state = (QsNetState)outputStates[i];

			for(int j=0; j<handleList.Count; j++) {
				INetHandle handle = (INetHandle)handleList[j];
				handle.HandleNetState (state);
			}			
		}
		outputStates.Clear ();

		// 先处理一下消息，不让队列无限增大
		SwapArrayList (inputPacks, outputPacks);
		for (int i=0; i<outputPacks.Count; i++) {
			BasePack pack = (BasePack)outputPacks[i];
			for (int j=0; j<handleList.Count; j++) {
				INetHandle handle = (INetHandle)handleList[j];
				handle.HandleNetPack (pack);
			}
		}
		outputPacks.Clear ();

		SwapArrayList(inputPushMsgPacks, outputPushMsgPacks);
		for (int i=0; i<outputPushMsgPacks.Count; i++) {
			BasePack pack = (BasePack)outputPushMsgPacks[i];
			pushMsgManage.HandlePushMsg(pack);
		}
		outputPushMsgPacks.Clear ();

		// The request is sent only while the transport reports connected, because OnHeartBeat
		// returns early otherwise.
		if(Time.unscaledTime - lastHeartTime > heartInterval) {
			lastHeartTime = Time.unscaledTime;
			OnHeartBeat (null);
		}

		// 网络重连
		net.AutoReconnect ();
	}

	public void RegisterHandle(INetHandle handle) {
		handleList.Add (handle);
	}

	public void RemoveHandle(INetHandle handle) {
		handleList.Remove (handle);
	}
	
	public System.Type GetPackType(int packID) {
		return packMap.GetPackObject(packID);
	}

	public System.Type GetPackType(int module, int cmd) {
		return packMap.GetPackObject(module, cmd);
	}

	public void ConnectHost(string host, int port)
	{
		net.Connect (host, port);

		svrIP = host;
		svrPort = port;

		// The flag is set as soon as Connect is called, before any result, so IsEnabled turns true
		// even if the connect later fails.
		isConnectHost = true;
	}

	public void NetState(QsNetState state) {
		lock(inputStates) {
			inputStates.Add(state);
		}
	}

	public string GetDetailState() {
		if (net != null) {
			return net.GetDetailState ();
		}
		return string.Empty;
	}

	public virtual void RecvPack(QsEvent pack) {
		int packgroup = pack.GetModelType ();
		int cmdType = pack.GetPackCmd ();

		if (packgroup == QsEventType.SYSTEM_EVENT
		    && cmdType == QsEventType.RSP_HEART_BEAT) {

			lock (inputStates) {
				QsSystemEvent.HeartBeat response = (QsSystemEvent.HeartBeat)pack;
				// The delay is the current UnixNowTime minus the pingTime echoed in the reply,
				// which OnHeartBeat stamped from the same clock.
				pingDelayTime = QsTimeUtil.UnixNowTime () - response.pingTime;

				inputStates.Add (QsNetState.PingPack);
			}
		} else if(pack.GetModelType() == 119) { // 推送消息返回用另外一个管理器处理
			lock(inputPushMsgPacks) {
				inputPushMsgPacks.Add (pack);
			}
		} else {
			lock (inputPacks) {
				inputPacks.Add (pack);
			}
		}
	}

	public virtual void SendPack(QsEvent pack) {
		net.SendPack (pack);
	}

	public long getDelayTime() {
		return pingDelayTime;
	}

    public void setDelayUpdateInterval(long intervalInSec)
    {
        heartInterval = intervalInSec;
    }

    public long getDelayUpdateInterval()
    {
       return heartInterval;
    }

	public bool IsConnected() {
		return net.IsConnected ();
	}

	public string GetServerInfo(out int port) {
		port = this.svrPort;
		return this.svrIP;
	}

	private void SwapArrayList(ArrayList input, ArrayList output) {
		lock(input) {
			// Empty input returns early and leaves the output list untouched.
			if (input.Count <= 0) {
				return;
			}
			output.AddRange(input);
			input.Clear();
		}
	}

	private void OnHeartBeat(object obj) 
	{
		if (!net.IsConnected ()) {
			return;
		}

		QsSystemEvent.HeartBeat pack = null;
		if(obj != null) {
			pack = (QsSystemEvent.HeartBeat)obj;
		}
		else {
			pack = new QsSystemEvent.HeartBeat ();
		}

		pack.SetPacketID (QsEventType.SYSTEM_EVENT, QsEventType.REQ_HEART_BEAT);
		pack.pingTime = QsTimeUtil.UnixNowTime ();

		SendPack (pack);
	}
}
