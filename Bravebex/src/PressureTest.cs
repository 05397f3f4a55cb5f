/*
 * Simulates one load-test game client. After a random start delay it opens its own connection and
 * logs in with a fresh GUID as its device ID. Once the login reply has supplied a player ID, it
 * sends one random request per action interval. TestNetManager stamps each outgoing ReqPack and
 * marks it pending; HandleNetPack clears the flag and records the round-trip delay, which
 * PressureTestManager reads through GetDelay and IsConnected. The login, role-info and knight-sync
 * replies chain into each other, so the knight list is filled before upgrades can go out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PressureTest : MonoBehaviour, INetHandle
{
	enum State
	{
		eFreeAction,
		eInBattle,
	}

	enum Action
	{
		eLogin,
		eReqRoleInfo,
		eSyncKnightData,
		eRefreshKey,
		eBuyItem,
		eKnightUpgrade,
		eLotteryItem,
		eEnterBattle,
		eCount
	}

	/// <summary>
	/// Net manager subclass that records when the last request went out and whether its reply is
	/// still awaited; Update uses both to keep at most one request in flight per client.
	/// </summary>
	class TestNetManager : QsNetManager
	{
		private PressureTest m_Test;
		public float lastActionTime;
		public bool lastActionPending;

		public TestNetManager(PressureTest test)
		{
			m_Test = test;
		}

		public override void SendPack(QsEvent pack)
		{
			var defaultPack = pack as ReqPack;
			if (defaultPack != null)
			{
				// The shared fields are filled here, so each request builder below sets only its
				// own payload fields.
				defaultPack.version = PressureTestManager.Instance.m_Version;
				defaultPack.playerID = m_Test.PlayerID();
				defaultPack.deviceID = m_Test.GUID;
				lastActionTime = Time.time;
				lastActionPending = true;
			}

			base.SendPack(pack);
		}

		public override QsPackObjectMap createPackMap()
		{
			return new PackObjectMap();
		}
	}

	private TestNetManager netManager;
	/// <summary>
	/// A new value per instance, so each spawned client logs in as a different device.
	/// </summary>
	private string GUID = System.Guid.NewGuid().ToString();
	private int playerID;
	private ArrayList knights = new ArrayList();

	private float delay;

	private float startPhase;

	private bool loginsend;

	private bool connectsend;

	private int currentBattleID;

	private State state = State.eFreeAction;

	public float GetDelay()
	{
		return delay;
	}

	public int PlayerID()
	{
		return playerID;
	}

	public bool IsConnected()
	{
		return netManager != null && netManager.IsConnected();
	}

	void Start()
	{
		// Staggers the first connection by up to one action interval, so clients spawned in
		// consecutive frames don't all connect and act in step.
		startPhase = Time.time + UnityEngine.Random.Range(0f, PressureTestManager.Instance.m_ActionInterval);
		// 63 + 35 + 6 + 6 + 1 = 111 scene IDs, walked in order by the enter-battle action.
		battleIDs.AddRange(Enumerable.Range(101001, 63));
		battleIDs.AddRange(Enumerable.Range(102001, 35));
		battleIDs.AddRange(Enumerable.Range(103001, 6));
		battleIDs.AddRange(Enumerable.Range(104001, 6));
		battleIDs.AddRange(Enumerable.Range(105001, 1));
	}

	List<int> battleIDs = new List<int>();
	int currentBattleIdx;
	void Update()
	{
		if (netManager != null)
		{
			netManager.Running();
		}

		// Three phases, each gated on the one before: connect once after startPhase, log in once
		// the socket reports connected, then act only after loginModule has set a nonzero
		// playerID.
		if (Time.time > startPhase && !connectsend)
		{
			netManager = new TestNetManager(this);
			var config = new QsNetConfig(ENetModel.eSockeNet2, 60, this);
			config.isCompress = true;
			config.limitSize = 1024;
			config.serverType = EnmServerType.ST_CServer;
			netManager.Startup(config);
			netManager.RegisterHandle(this);
			netManager.ConnectHost(PressureTestManager.Instance.m_HostIP, PressureTestManager.Instance.m_Port);
			connectsend = true;
		}
		else if(connectsend && IsConnected() && !loginsend)
		{
			Login();
			loginsend = true;
		}
		else if (playerID != 0 && !netManager.lastActionPending && Time.time - netManager.lastActionTime >= PressureTestManager.Instance.m_ActionInterval)
		{
			// Reached only when no reply is pending and at least m_ActionInterval seconds have
			// passed since the last send. In a battle the next action is always the completion
			// upload, so each enter is followed by exactly one upload.
			switch(state)
			{
				case State.eFreeAction:
				{
					DoAction();
				}
				break;
				case State.eInBattle:
				{
					CompleteBattle(currentBattleID);
					state = State.eFreeAction;
				}
				break;
			}
		}
	}

	private void DoAction()
	{
		// Integer Random.Range excludes the max, so this picks one of the 8 actions from eLogin to
		// eEnterBattle. Rolling again once on eLogin cuts its chance from 1/8 to 1/64 without
		// ruling it out.
		Action a = (Action)Random.Range(0, (int)Action.eCount);
		if (a == Action.eLogin)
		{
			a = (Action)Random.Range(0, (int)Action.eCount);
		}

		switch (a)
		{
			case Action.eLogin:
			{
				Login();
			}
			break;
			case Action.eReqRoleInfo:
			{
				ReqRoleInfo();
			}
			break;
			case Action.eSyncKnightData:
			{
				SyncKnightData();
			}
			break;
			case Action.eRefreshKey:
			{
				RefreshKey();
			}
			break;
			case Action.eBuyItem:
			{
				// The upper bound is excluded, so the trading ID is 1 to 14.
				BuyItem(UnityEngine.Random.Range(1, 15));
			}
			break;
			case Action.eKnightUpgrade:
			{
				UpgradeKnight();
			}
			break;
			case Action.eLotteryItem:
			{
				LotteryItem();
			}
			break;
			case Action.eEnterBattle:
			{
				// The modulo wraps the walk: after the 111th battle it starts again at the first
				// ID.
				currentBattleID = battleIDs[currentBattleIdx%battleIDs.Count];
				EnternBattle(currentBattleID);
				currentBattleIdx++;
				state = State.eInBattle;
			}
			break;
		}
	}

	private void Login()
	{
		ReqLoginPack.ReqUserLogin loginpack = new ReqLoginPack.ReqUserLogin();
		// SendPack overwrites this with PlayerID(), which is still 0 before the first login reply.
		loginpack.playerID = 0;
		loginpack.deviceID = GUID;
		loginpack.model = 0;
		// The auth string carries the device ID and local timestamp. An MD5 of that string plus a
		// fixed suffix is then appended as its MD5 field.
		string auth = "OpenID=" + loginpack.deviceID + "&Name=demoplayer" + "&Pic=" + 1.ToString() + "&Time=" + QsTimeUtil.LocalTimeStamp;
		loginpack.auth = auth + "&MD5=" + QsEncryptUtil.MD5Encrypt(auth + "<auth-salt>");
		loginpack.phoneMode = SystemInfo.deviceType + "-" + SystemInfo.deviceModel;
		loginpack.cpu = SystemInfo.processorType + "-" + SystemInfo.processorCount + "Core";
		loginpack.gpu = SystemInfo.graphicsDeviceName + "-" + SystemInfo.graphicsMemorySize + "M" + "-" + Benchmark.Score;
		loginpack.memSize = SystemInfo.systemMemorySize + "M";
		loginpack.resolution = Screen.currentResolution.width + "X" + Screen.currentResolution.height;
		loginpack.osVersion = SystemInfo.operatingSystem;

		netManager.SendPack(loginpack);
	}

	private void ReqRoleInfo()
	{
		ReqRolePack.ReqRoleInfo roleInfo = new ReqRolePack.ReqRoleInfo();
		roleInfo.playerID = playerID;
		roleInfo.friendList = new ReqRolePack.ReqFriendInfo[0];
		netManager.SendPack(roleInfo);
	}

	private void SyncKnightData()
	{
		ReqKnightPack.ReqKnightSyncData req = new ReqKnightPack.ReqKnightSyncData();
		req.playerID = playerID;
		netManager.SendPack(req);
	}

	private void RefreshKey()
	{
		ReqRolePack.ReqRefreshKey refreshKey = new ReqRolePack.ReqRefreshKey();
		refreshKey.playerID = playerID;
		netManager.SendPack(refreshKey);
	}

	private void BuyItem(int tradingID)
	{
		ReqMallPack.ReqBuyItem reqBuyItem = new ReqMallPack.ReqBuyItem();
		reqBuyItem.playerID = playerID;
		reqBuyItem.tradingID = tradingID;
		netManager.SendPack(reqBuyItem);
	}

	private void UpgradeKnight()
	{
		// Before a knight-sync reply arrives, nothing is sent, so neither lastActionTime nor the
		// pending flag changes and the next frame may pick another action at once.
		if (knights.Count == 0)
		{
			return;
		}

		ReqKnightPack.ReqKnightUpgrade upgrad = new ReqKnightPack.ReqKnightUpgrade();
		upgrad.playerID = playerID;
		upgrad.way = 0;
		upgrad.knightID = (int)knights[0];
		netManager.SendPack(upgrad);
	}

	private void LotteryItem()
	{
		ReqMallPack.ReqLotteryItem reqLottery = new ReqMallPack.ReqLotteryItem();
		reqLottery.playerID = playerID;
		reqLottery.lotteryType = (byte)UnityEngine.Random.Range(0, 4);
		netManager.SendPack(reqLottery);
	}

	private void EnternBattle(int battleID)
	{
		ReqBattlePack.ReqEnterBattle enterBattle = new ReqBattlePack.ReqEnterBattle();
		enterBattle.sceneID = battleID;
		netManager.SendPack(enterBattle);
	}

	private void CompleteBattle(int battleID)
	{
		ReqBattlePack.ReqUploadGameData uploadBattle = new ReqBattlePack.ReqUploadGameData();
		uploadBattle.SceneID = battleID;
		// Integer ranges exclude the upper bound: stars 1–3, score 1000–9999, coin 100–999,
		// distance 400–799.
		uploadBattle.Stars = UnityEngine.Random.Range(1, 4);
		uploadBattle.DiamondPicked = 0;
		uploadBattle.Score = UnityEngine.Random.Range(1000, 10000);
		uploadBattle.Coin = UnityEngine.Random.Range(100, 1000);
		uploadBattle.Distance = UnityEngine.Random.Range(400, 800);
		netManager.SendPack(uploadBattle);
	}

	public void HandleNetPack(BasePack pack)
	{
		// Any received pack, whatever its type, ends the pending state, and delay becomes the time
		// since the last send. For example, a send at 10.0 s and a reply at 10.25 s give 0.25 s.
		netManager.lastActionPending = false;
		delay = Time.time - netManager.lastActionTime;
		switch ((PackModelType)pack.GetModelType())
		{
			case PackModelType.LoginModelType:
				{
					loginModule(pack);
				}
				break;
			case PackModelType.RoleModelType:
				{
					roleModule(pack);
				}
				break;
			case PackModelType.KnightModelType:
				{
					knightModule(pack);
				}
				break;
		}
	}

	public void HandleNetState(QsNetState state)
	{
		switch (state)
		{
			case QsNetState.DisConnect:
				{
					// Clearing the flag here keeps the action gate in Update from waiting forever
					// on a reply that will not arrive.
					netManager.lastActionPending = false;
					Debuger.Log("与服务器断开连接!" + gameObject.name);
				}
				break;
		}
	}

	private void loginModule(BasePack pack)
	{
		switch ((PackCmd)pack.GetPackCmd())
		{
			case PackCmd.eRspLoginResult:
				{
					RspLoginPack.RspUserLogin rspLoginPack = (RspLoginPack.RspUserLogin)pack;
					// State 1 means success. Storing playerID unlocks the action phase in Update,
					// and the role-info request starts the chain that ends in a knight sync.
					if (rspLoginPack.state == 1)
					{
						playerID = rspLoginPack.playerID;
						ReqRoleInfo();
					}
					else
					{
						Debuger.LogWarning("登陆失败！" + gameObject.name);
					}
				}
				break;
		}
	}

	private void roleModule(BasePack pack)
	{
		switch ((PackCmd)pack.GetPackCmd())
		{
			case PackCmd.eRspRoleInfoResult:
				{				
					// The role-info reply is used only as the trigger for the knight sync.
					SyncKnightData();
				}
				break;
		}
	}

	private void knightModule(BasePack pack)
	{
		switch ((PackCmd)pack.GetPackCmd())
		{
			case PackCmd.eRspKnightSyncDataResult:
				{
					// Replaced wholesale with the server's current knights; UpgradeKnight always
					// uses the first entry.
					knights.Clear();
					RspKnightPack.RspKnightSyncData rsp = (RspKnightPack.RspKnightSyncData)pack;
					for (int i = 0; i < rsp.listInfo.Length; i++)
					{
						RspKnightPack.KnightInfo info = rsp.listInfo[i];
						knights.Add(info.id);
					}
				}
				break;
		}
	}

	void OnApplicationQuit()
	{
		if (netManager != null)
		{
			netManager.Shutdown();
		}
	}
}
