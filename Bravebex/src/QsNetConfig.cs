/*
 * Holds the startup settings QsNetManager reads: which transport to build, the heart-beat period,
 * extra data for the transport, and compression, size and server-type values.
 */
using UnityEngine;

public class QsNetConfig
{
	// 网络模型信息
	protected ENetModel netModel;

	// 心跳包存活时间
	protected int aliveTime = 60;

	// 额外扩展数据信息
	protected object[] extras;

    // 是否开启数据压缩
    public bool isCompress = false;

	public int limitSize = 1024;

	public EnmServerType serverType = EnmServerType.ST_CServer;

	public QsNetConfig(ENetModel netModel, int aliveTime, params object[] extras) {
		this.netModel = netModel;
		this.aliveTime = aliveTime;
		this.extras = extras;

		// The constructor always sets ST_JavaServer, so the ST_CServer initializer never remains
		// after construction; SeverType can change it later.
		serverType = EnmServerType.ST_JavaServer;
	}

	public ENetModel NetModel {
		get {
			return netModel;
		}
		set {
			netModel = value;
		}
	}

	public int AliveTime {
		get {
			return aliveTime;
		}
		set {
			aliveTime = value;
		}
	}

	public object[] ExtraList {
		get {
			return extras;
		}
		set {
			extras = value;
		}
	}

	public EnmServerType SeverType {
		get {
			return serverType;
		}
		set {
			serverType = value;
		}
	}
}
