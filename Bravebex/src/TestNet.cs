/*
 * Manual network test harness: it starts the shared NetManager, connects, and maps single key
 * presses to requests. These cover login, using and refreshing keys, buying, knight upgrade,
 * lottery info and draw, and two HTTP requests. Replies reach HandleNetPack, which dispatches by
 * module type to handlers that log results and send follow-up requests. The chain runs login, then
 * role info, then knight sync, storing the player ID and knight list along the way. State
 * callbacks log connection progress and spawn a marker shape on connect, which each login reply
 * nudges upward.
 */
using UnityEngine;
using System.Collections;

public class TestNet : MonoBehaviour,INetHandle
{
	public GameObject Shape;
	private INetOperator netManager;
	private GameObject testShape;
	private int playerID;

	public string HostIP = "192.168.0.138";

	public int Port = 8080;
	/// <summary>
	/// Knight IDs from the latest knight-sync reply; the L key upgrades the first one.
	/// </summary>
	ArrayList knights = new ArrayList();

	void Start()
	{
		netManager = NetManager.Instance();
		// Uses the shared NetManager instance with eSockeNet and only a timeout value, without the
		// compression or size settings the pressure client sets.
		netManager.Startup(new QsNetConfig(ENetModel.eSockeNet, 60));
		netManager.RegisterHandle(this);
		netManager.ConnectHost(HostIP, Port);

	}

	void Update()
	{
		// The else-if chain sends at most one request per frame, with C checked first when several
		// keys go down together.
		if (Input.GetKeyDown(KeyCode.C))
		{
			Debuger.Log("Main ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId); 
			ReqLoginPack.ReqUserLogin loginpack = new ReqLoginPack.ReqUserLogin();
			loginpack.playerID = 0;
			// The real device identifier is used, so every run on one machine logs in as the same
			// device.
			loginpack.deviceID = SystemInfo.deviceUniqueIdentifier;
			loginpack.model = 0;
			string auth = "OpenID=" + loginpack.deviceID + "&Name=demoplayer" + "&Pic=" + 1.ToString() + "&Time=" + QsTimeUtil.LocalTimeStamp;
			loginpack.auth = auth + "&MD5=" + QsEncryptUtil.MD5Encrypt(auth + "<auth-salt>");
			loginpack.phoneMode = SystemInfo.deviceType + "-" + SystemInfo.deviceModel;
			loginpack.cpu = SystemInfo.processorType + "-" + SystemInfo.processorCount + "Core";
			loginpack.gpu = SystemInfo.graphicsDeviceName + "-" + SystemInfo.graphicsMemorySize + "M";
			loginpack.memSize = SystemInfo.systemMemorySize + "M";
			loginpack.resolution = Screen.currentResolution.width + "X" + Screen.currentResolution.height;
			loginpack.osVersion = SystemInfo.operatingSystem;
			netManager.SendPack(loginpack);
		}
		else if (Input.GetKeyDown(KeyCode.U))
		{
			Debuger.Log("请求使用一把钥匙");
			ReqRolePack.ReqUseKey loginpack = new ReqRolePack.ReqUseKey();
			// playerID stays 0 until a login reply sets it, so key requests made before logging in
			// carry player ID 0.
			loginpack.playerID = playerID;
			loginpack.num = 1;
			netManager.SendPack(loginpack);
		}
		else if (Input.GetKeyDown(KeyCode.R))
		{
			Debuger.Log("刷新免费钥匙时间");
			ReqRolePack.ReqRefreshKey refreshKey = new ReqRolePack.ReqRefreshKey();
			refreshKey.playerID = playerID;
			netManager.SendPack(refreshKey);
		}
		else if (Input.GetKeyDown(KeyCode.H))
		{
			Debuger.Log("Http 请求！");
			// Each request gets its own callback, which logs the response text.
			QsHttpNet.SendHttp(this, "http://translate.google.cn/", TestHttpGoogle);
			QsHttpNet.SendHttp(this, "http://www.baidu.com", TestHttpBaidu);
		}
		else if (Input.GetKeyDown(KeyCode.B))
		{
			Debuger.Log("购买物品请求！");
			ReqMallPack.ReqBuyItem reqBuyItem = new ReqMallPack.ReqBuyItem();
			reqBuyItem.playerID = playerID;
			reqBuyItem.tradingID = 1;
			netManager.SendPack(reqBuyItem);
		}
		else if (Input.GetKeyDown(KeyCode.L))
		{
			Debuger.Log("骑士升级请求！");
			ReqKnightPack.ReqKnightUpgrade upgrad = new ReqKnightPack.ReqKnightUpgrade();
			upgrad.playerID = playerID;
			upgrad.way = 0;
			// With no knight-sync reply yet, the list is empty and the upgrade is built but not
			// sent.
			if (knights.Count > 0)
			{
				upgrad.knightID = (int)knights[0];
				netManager.SendPack(upgrad);
			}
		}
		else if (Input.GetKeyDown(KeyCode.I))
		{
			Debuger.Log("获取宝箱信息！");
			ReqMallPack.ReqLotteryInfo reqLotteryInfo = new ReqMallPack.ReqLotteryInfo();
			reqLotteryInfo.playerID = playerID;
			reqLotteryInfo.lotteryType = 0;
			netManager.SendPack(reqLotteryInfo);
		}
		else if (Input.GetKeyDown(KeyCode.P))
		{
			Debuger.Log("抽取宝箱！");
			ReqMallPack.ReqLotteryItem reqLottery = new ReqMallPack.ReqLotteryItem();
			reqLottery.playerID = playerID;
			reqLottery.lotteryType = 0;
			netManager.SendPack(reqLottery);
		}
		// Ticked every frame, after any key request.
		netManager.Running();
	}

	public void HandleNetPack(BasePack pack)
	{
		switch((PackModelType)pack.GetModelType())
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
			case  PackModelType.KnightModelType:
				{
					knightModule(pack);
				}
				break;
			case PackModelType.MallModelType:
				{
					mallModule(pack);
				}
				break;
		}
	}

	public void HandleNetState(QsNetState state)
	{
		switch(state)
		{
			case QsNetState.Connecting:
				{
					Debuger.Log("正在连接服务器... ...");
				}				
			break;
			case QsNetState.Reconnecting:
				{
					Debuger.Log("自动重连服务器... ...");
				}
				break;
			case QsNetState.Connected:
				{
					Debuger.Log("连接服务器成功!");
					// Spawned through PoolSpawner at a fixed offset from this object, lifted by
					// the current scene level's road height, so SceneManager must have a level
					// loaded.
					if(null != Shape)
					{
						Vector3 pos = new Vector3(3.4f, 2f, -10f);
						pos.x += transform.position.x;
						pos.z += transform.position.z;
						pos.y += SceneManager.Instance.m_SceneLevel.RoadHeight;
						testShape = PoolSpawner.Spawn(Shape, pos, Shape.transform.rotation);
					}
				}
				break;
			case QsNetState.PingPack:
				{
					// Logs the value getDelayTime reports, labelled as milliseconds.
					Debuger.Log("当前网络延迟" + netManager.getDelayTime() + "ms");
				}
				break;
			case QsNetState.DisConnect:
				{
					Debuger.Log("与服务器断开连接!");
				}
				break;
		}
	}

	public void TestHttpBaidu(WWW www)
	{
		Debuger.Log("Baidu http:" + www.text);
	}

	public void TestHttpGoogle(WWW www)
	{
		Debuger.Log("Google Http:" + www.text);
	}

	private void loginModule(BasePack pack)
	{
		switch((PackCmd)pack.GetPackCmd())
		{
			case PackCmd.eRspLoginResult:
				{
					RspLoginPack.RspUserLogin rspLoginPack = (RspLoginPack.RspUserLogin)pack;
					Debuger.Log("playerID:" + rspLoginPack.playerID + "登陆状态State:" + rspLoginPack.state + " 有效期：" + rspLoginPack.validTime);
					// State 1 means logged in, so role info is requested. State 2 answers the
					// bind-tourist question automatically with isBind = 1, and the reply continues
					// under eRspBindTouristResult. Any other state is logged as a failure.
					if(rspLoginPack.state == 1)
					{
						Debuger.Log("登陆成功！");
						ReqRolePack.ReqRoleInfo roleInfo = new ReqRolePack.ReqRoleInfo();
						roleInfo.playerID = rspLoginPack.playerID;
						playerID = rspLoginPack.playerID;
						netManager.SendPack(roleInfo);
					}
					else if(rspLoginPack.state == 2)
					{
						Debuger.Log("是否绑定游客帐号？ yes or no!");
						ReqLoginPack.ReqBindTourist bindTourist = new ReqLoginPack.ReqBindTourist();
						bindTourist.isBind = 1;
						bindTourist.deviceID = SystemInfo.deviceUniqueIdentifier;
						bindTourist.playerID = rspLoginPack.playerID;
						playerID = rspLoginPack.playerID;
						Debuger.Log("yes");
						netManager.SendPack(bindTourist);
					}
					else
					{
						Debuger.Log("登陆失败！");
					}
					if (null != testShape)
					{
						// Each login reply raises the marker by 0.2. Once it passes road height +
						// 4 it drops back to road height + 2, so repeated logins make it climb and
						// wrap.
						Vector3 pos = testShape.transform.position;
						pos.y += 0.2f;
						if (pos.y > SceneManager.Instance.m_SceneLevel.RoadHeight + 4)
						{
							pos.y = SceneManager.Instance.m_SceneLevel.RoadHeight + 2;
						}
						testShape.transform.position = pos;
					}
				}
				break;
			case PackCmd.eRspBindTouristResult:
				{
					RspLoginPack.RspBindTourist rspLoginPack = (RspLoginPack.RspBindTourist)pack;
					// State 0 is a failure. Any other value switches playerID to newRoleID and
					// requests role info for it.
					if(rspLoginPack.state == 0)
					{
						Debuger.Log("绑定游客帐号失败!");
					}
					else
					{
						ReqRolePack.ReqRoleInfo roleInfo = new ReqRolePack.ReqRoleInfo();
						roleInfo.playerID = rspLoginPack.newRoleID;
						playerID = rspLoginPack.newRoleID;
						netManager.SendPack(roleInfo);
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
					RspRolePack.RspRoleInfo rspLoginPack = (RspRolePack.RspRoleInfo)pack;
					Debuger.Log("角色ID:" + rspLoginPack.playerID + " 昵称：" + rspLoginPack.roleName + " 钥匙：" + rspLoginPack.curKey + " 金币：" + rspLoginPack.gold + " 钻石：" + rspLoginPack.diamond);
					// The role-info, use-key and refresh-key replies all report the key timer in
					// seconds through showKeyTime.
					showKeyTime(rspLoginPack.keyTime);
					// The role-info reply triggers the knight sync, which fills knights.
					ReqKnightPack.ReqKnightSyncData req = new ReqKnightPack.ReqKnightSyncData();
					req.playerID = playerID;
					netManager.SendPack(req);
				}
				break;
			case PackCmd.eRspUseKeyResult:
				{
					RspRolePack.RspUseKey rspLoginPack = (RspRolePack.RspUseKey)pack;
					Debuger.Log("角色ID:" + rspLoginPack.playerID + "使用钥匙状态：" + rspLoginPack.state + " 钥匙：" + rspLoginPack.curKey + " 下次生成时间： " + rspLoginPack.keyTime);
					showKeyTime(rspLoginPack.keyTime);
				}
				break;
			case PackCmd.eRspRefreshKeyResult:
				{
					RspRolePack.RspRefreshKey rspLoginPack = (RspRolePack.RspRefreshKey)pack;
					Debuger.Log("角色ID:" + rspLoginPack.playerID + "刷新钥匙：" + rspLoginPack.curKey + " 下次生成时间： " + rspLoginPack.keyTime);
					showKeyTime(rspLoginPack.keyTime);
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
					// Cleared first, so the list holds only the latest sync.
					knights.Clear();
					RspKnightPack.RspKnightSyncData rsp = (RspKnightPack.RspKnightSyncData)pack;
					Debuger.Log("获取的骑士数量为：" + rsp.listInfo.Length);
					for(int i = 0; i < rsp.listInfo.Length; i++)
					{
						RspKnightPack.KnightInfo info = rsp.listInfo[i];						
						Debuger.Log("骑士ID:" + info.id + " 等级：" + info.level + " 星级：" + info.starLv + " 宝石:" + info.embed +  " 激活时间：" + QsTimeUtil.StampToLocalDate(info.time)); 
						knights.Add(info.id);
					}
				}
				break;
			case PackCmd.eRspKnightUpgradeResult:
			{
				RspKnightPack.RspKnightUpgrade rsProtocol = (RspKnightPack.RspKnightUpgrade)pack;		
				if(rsProtocol.state == 1)
				{					
					Debuger.Log("玩家：" + rsProtocol.playerID + "升级成功！");            
				}
				else
				{
					Debuger.Log("玩家：" + rsProtocol.playerID + "升级失败！");    
				}
			}
			break;
			
		}
	}

	private void mallModule(BasePack pack)
	{
		switch ((PackCmd)pack.GetPackCmd())
		{
			case PackCmd.eRspBuyItemResult:
				{
					RspMallPack.RspBuyItem rsProtocol = (RspMallPack.RspBuyItem)pack;
					if(rsProtocol.state == 1)
					{
						Debuger.Log("购买成功！");
					}
					else
					{
						Debuger.Log("购买失败！");
					}
				}
				break;
		case PackCmd.eRspLotteryInfoResult:
			{
					RspMallPack.RspLotteryInfo rsProtocol = (RspMallPack.RspLotteryInfo)pack;

					if (rsProtocol.state == 1)
					{
						Debuger.Log("获取宝箱信息成功！");
						showKeyTime(rsProtocol.time);
					}
					else
					{
						Debuger.Log("获取宝箱信息失败！");
					}
				}
				break;
			case PackCmd.eRspLotteryItemResult:
				{
					RspMallPack.RspLotteryItem rsProtocol = (RspMallPack.RspLotteryItem)pack;

					if (rsProtocol.state == 1)
					{
						Debuger.Log("抽将成功！");
						// values is read at the same index as ids, so it must be at least as long
						// as ids.
						for(int i = 0; i < rsProtocol.ids.Length; i++)
						{
							Debuger.Log("itemID:" + rsProtocol.ids[i] + " num:" + rsProtocol.values[i] );
						}
					}
					else
					{
						Debuger.Log("抽将失败！");
					}
				}
				break;
		}
	}

	private void showKeyTime(int validTime)
	{
		// int.MaxValue marks that no more free keys will be generated; any other value is split
		// into hours, minutes and seconds.
		if (validTime == int.MaxValue)
		{
			
			Debuger.Log("不再生成免费");
			return;
		}
	
		string keyTime = string.Empty;
		// For example, 3725 s: 3725 / 3600 = 1 hour, 3725 % 3600 = 125, 125 / 60 = 2 minutes, and
		// 125 % 60 = 5 seconds.
		keyTime = (validTime / 3600).ToString() + "小时";
		int min = validTime % 3600;
		keyTime += (min / 60).ToString() + "分";
		min = min % 60;
		keyTime += min.ToString() + "秒";
		Debuger.Log("生成免费时间：" + keyTime);
	}
}
