/*
 * Keeps the current user's state in one process-wide instance and defines the network operations
 * that fill and change it. Each login operation builds a signed auth string from identity fields
 * and a timestamp, adds device details to the request, and on success stores the player ID, server
 * ID and server time and sets the login state. SyncData then reads that login state to choose
 * which friend list to send, and copies role data, currencies, VIP state and key timers into the
 * instance and its hubs. VipGift is shared state: the VipLevel setter marks levels claimable,
 * GetVipGiftOp marks them claimed, and SyncData replaces the whole array. ResetAllData clears the
 * instance and the other global hubs, optionally keeping the login identity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DataSim;
using System.IO;
using FendaTix;

namespace IxvaZo
{
    /// <summary>
    /// Player data. Represent information pertaining to the current user.
    /// </summary>
    /// <remarks>
    /// All state/attributes here are initialized when created,
    /// and re-set when "ResetAllData" is called.
    /// </remarks>
    public sealed class Player
    {
        /// <summary>
        /// Created eagerly when the type is first used; the constructor is private, so this is the
        /// only Player.
        /// </summary>
        private static readonly Player instance = new Player();

        /// <summary>
        /// Every nested operation below reads and writes through this same instance.
        /// </summary>
        public static Player Ins
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// <para>Is 1st time player registered</para>
        /// <para>
        /// Premise to become true:
        ///     Call QueryLoginState, and the server returns unregistered;
        /// Premise to become false:
        ///     Register completed;
        ///     Login completed with PlayerID, which indicates player already registered;
        /// </para>
        /// </summary>
        public bool isNewRegister;

        /// <summary>
        /// The login operations in this class take their own PayParams argument and do not read
        /// this field.
        /// </summary>
        public Player.PayParams payParam;

        #region Data
        /// <summary>
        /// All six hubs are created in the constructor, and ResetAllData resets every one of them,
        /// so they are never null unless a caller assigns null through the public setter.
        /// </summary>
        public AssetHub     Asset   { get; set; }
        public RecordHub    Records { get; set; }
        public SessionHub   Session { get; set; }
        public FriendHub    Friends { get; set; }
        public RankHub      Rankings { get; set; }
        public QsValueBinder Binder { get; set; }


        /// <summary>
        /// UnloggedIn is the first member and so the default value, which is why a newly created
        /// Player counts as logged out.
        /// </summary>
        public enum ELoginState
        {
            UnloggedIn,
            Tourist,
            ShouQ,
            WeiXin,
            GameCenter,
            AiSi,
            XKY,
            XY,
            GHW,
            Other,
        }

        /// <summary>
        /// Every field starts as an empty string rather than null. The login operations copy only
        /// accessToken, payToken, pf and pfKey into the request.
        /// </summary>
        public class PayParams
        {
            public string openId      = string.Empty;
            public string userKey     = string.Empty;
            public string sessionId   = string.Empty;
            public string sessionType = string.Empty;
            public string accessToken = string.Empty;
            public string payToken    = string.Empty;
            public string pf          = string.Empty;
            public string pfKey       = string.Empty;
        }

        /// <summary>
        /// Only ResetAllData and LoginOp.OnSuccess write this field. Nested classes can reach it
        /// because it is private to Player.
        /// </summary>
        private Player.ELoginState _LoginState;

        /// <summary>
        /// Gets the login state. It indicates whether player is unlogged, or login as a tourist/qq/wx.
        /// </summary>
        /// <value>The state of the login.</value>
        public Player.ELoginState LoginState
        {
            get
            {
                return _LoginState;
            }
        }

        /// <summary>
        /// Exposes the raw enum number for debugging; for example, Tourist gives 1 and GameCenter
        /// gives 4, following declaration order.
        /// </summary>
        public int debugView_LoginState
        {
            get
            {
                return (int)_LoginState;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
        public bool IsLoggedIn
        {
            get
            {
                // Every state except UnloggedIn counts, Tourist included.
                return _LoginState != ELoginState.UnloggedIn;
            }
        }

        /// <summary>
        /// -1 means no login has set an ID yet. LoginOp.ProcessResponse stores the server's ID
        /// here, and a full reset restores -1.
        /// </summary>
        private int     _PlayerID = -1;
        /// <summary>
        /// Stays "Default" until a login or sync response supplies the role name.
        /// </summary>
        private string  _NickName = "Default";
        /// <summary>
        /// Backing value for VipLevel; 0 means no VIP gift has been unlocked.
        /// </summary>
        private int _VipLevel;

        /// <summary>
        /// The list is owned by Player. SocialContacts returns this same list, so clearing or
        /// adding through it changes the player's data directly.
        /// </summary>
        private List<SocialData> _SocialContacts = new List<SocialData>();
        /// <summary>
        /// An empty string means the ID has not been resolved yet; DeviceID fills it in on first
        /// read.
        /// </summary>
        private string _DeviceID = string.Empty;

        public int PlayerID
        {
            get
            {
                return _PlayerID;
            }
        }

        public string DeviceID
        {
            get
            {
                // Resolves lazily and caches the result, so later reads skip the file check. If
                // the resolved text is empty, the check is repeated on the next read.
                if (_DeviceID == string.Empty)
                {
                    // A saved ID in the persistent data folder takes priority over the hardware
                    // identifier. The file text is used exactly as read, with no trimming.
                    string FilePath = Application.persistentDataPath + "/" + "AccountID.txt";
                    if (File.Exists(FilePath) == true)
                    {
                        _DeviceID = File.ReadAllText(FilePath);
                    }
                    else
                    {
                        // With no saved file, Unity's per-device identifier becomes the cached ID.
                        _DeviceID = SystemInfo.deviceUniqueIdentifier;
                    }
                }

                return _DeviceID;
            }
        }

        public string NickName
        {
            get
            {
                return _NickName;
            }
            set
            {
                _NickName = value;
            }
        }


        public Texture2D PortraitTex {
            get
            {
                // Once OpenInfo is set, its remote texture wins over TouristPortraitTex; the
                // tourist login sets OpenInfo while preparing its request. After a full reset
                // OpenInfo is null, so the tourist texture is used again.
                if(OpenInfo != null)
                    return OpenInfo.remoteTex.Tex;
                return TouristPortraitTex;
            }
        }

        // 记录QQ微信平台默认头像
        public Texture2D TouristPortraitTex { get; set; }

        public string PortraitSpriteName
        {
            get
            {
                // Falls back to an empty name while the UI display data singleton does not exist.
                return UIDisplayData.Ins != null ? UIDisplayData.Ins.GetPortraitSpriteName(PortraitId) : string.Empty;
            }
        }

        /// <summary>
        /// 为游客或者QQ没有头像情况下使用的默认头像
        /// </summary>
        public int PortraitId { get; set; }

        public string OpenID
        {
            get;
            set;
        }

        /// <summary>
        /// 自己的openinfo
        /// </summary>
        public SocialData OpenInfo
        {
            get;
            set;
        }

        public string ServerID
        {
            get;
            set;
        }

        public List<SocialData> SocialContacts
        {
            get
            {
                return _SocialContacts;
            }
        }

        public bool AcceptKeyGift
        {
            get;
            set;
        }

        /// <summary>
        /// QueryDiamond moves this from 0 to 1 when diamonds arrive, and a value of 1 counts as a
        /// pending activity. SyncData and GetFirstPayAward overwrite it with the server's firstPay
        /// value.
        /// </summary>
        public int FirstRechargeState { get; set; }

        public int TotalPayDiamond { get; set; }

        /// <summary>
        /// The setter acts only when the level changes. It then sets every slot below the new level
        /// that is still 0 to 1 and leaves claimed slots (2) alone. Lowering the level reverts
        /// nothing. Example: all zeros, set to 3, gives slots 0 to 2 equal to 1; after
        /// setVipGiftDone(2) and then VipLevel = 4, slot 1 stays 2 and slot 3 becomes 1.
        /// </summary>
        public int VipLevel
        {
            get
            {
                return _VipLevel;
            }
            set
            {
                if (_VipLevel != value)
                {
                    _VipLevel = value;

                    for (int i = 0; i < _VipLevel; i++)
                    {
                        if (VipGift[i] == 0)
                            VipGift[i] = 1;    //新等级获得新的奖励
                    }
                }
            }
        }
        /// <summary>
        /// int.MaxValue means no refresh time is known yet. SyncData replaces it with the server's
        /// value, and a full reset restores the sentinel.
        /// </summary>
        public int DailyRefreshTime = int.MaxValue;
        /// <summary>
        /// Uses the same int.MaxValue sentinel and is restored by a full reset.
        /// </summary>
        public int SignRefreshTime = int.MaxValue;
        #endregion Data

        #region Activity

        /// <summary>
        /// Slot index is the VIP level minus 1, so the initial array covers levels 1 to 10. The
        /// inline comment gives the meaning of 0, 1 and 2.
        /// </summary>
        public int[] VipGift = new int[10];   //0：未达到，1：可领取，2：已领取
        /// <summary>
        /// A level outside 1 to array length returns 2 (already claimed), so callers see nothing to
        /// claim. Example: level 0 gives 2, and level 3 reads VipGift[2].
        /// </summary>
        public int GetVipGiftState(int vipLevel)
        {
            if (vipLevel < 1 || vipLevel > VipGift.Length)
                return 2;

            return VipGift[vipLevel - 1];
        }

        /// <summary>
        /// Returns true as soon as any slot is 1; an array of only 0s and 2s returns false.
        /// </summary>
        public bool canGetVipGift()
        {
            for (int i = 0; i < VipGift.Length; i++)
            {
                if (VipGift[i] == 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only levels 1 to 10 are written; any other level is ignored.
        /// </summary>
        public void setVipGiftDone(int vipLevel)
        {
            if (vipLevel > 0 && vipLevel <= 10)
            {
                VipGift[vipLevel - 1] = 2;
            }
        }

        /// <summary>
        /// The leading false lets each condition sit on its own line. The result is true if the
        /// first-recharge reward is pending (state 1), any VIP gift is claimable, or any activity
        /// is inside its date window.
        /// </summary>
        public bool hasCompeletedActivities()
        {
            return (false 
                || FirstRechargeState == 1
                || canGetVipGift()
                || hasAnyHotUpdateActivities());
        }

        public bool ActivityFirstRewardCompeleted()
        {
            return FirstRechargeState == 1;
        }

        public bool ActivityVipGiftCompeleted()
        {
            return canGetVipGift();
        }

        public bool hasAnyHotUpdateActivities()
        {
            // The current server timestamp, which LoginOp.ProcessResponse sets, is converted to a
            // date for the window check.
            DateTime serverTime = QsTimeUtil.StampToServerDate(QsTimeUtil.ServerTimeStamp);
            // With the mock server on, the local clock replaces server time.
            if (MockServer.Ins.Enabled == true)
            {
                serverTime = DateTime.Now;
            }

            // Both ends of each window are inclusive. The loop returns on the first active entry,
            // and an empty dictionary gives false.
            foreach (var pair in ActivityData.Ins.activityDesc)
            {
                var desc = pair.Value;
                if (desc.StartDate <= serverTime && serverTime <= desc.EndDate)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion Activity

        /// <summary>
        /// Only the hubs are built here; all other fields keep their initializers until a login,
        /// sync or reset changes them.
        /// </summary>
        private Player()
        {
            Asset = new AssetHub();
            Records = new RecordHub();
            Session = new SessionHub();
            Friends = new FriendHub();
            Rankings = new RankHub();
            Binder = new QsValueBinder();
        }

        #region Util

        /// <summary>
        /// Resets the all data.
        /// </summary>
        /// <param name="ResetLoginState">
        /// If set to <c>true</c> also reset login state. Otherwise keep login state.
        /// Defaults true.
        /// </param>
        public void ResetAllData(bool ResetLoginState = true)
        {
            if (ResetLoginState == true)
            {
                // Setting the state to UnloggedIn makes IsLoggedIn false, and the next SyncData
                // then takes the non-tourist branch.
                _LoginState = ELoginState.UnloggedIn;
                _PlayerID = -1;
                _NickName = "Default";
                _SocialContacts.Clear();
                OpenID = string.Empty;
                OpenInfo = null;
                DailyRefreshTime = int.MaxValue;
                SignRefreshTime = int.MaxValue;

                // assert data
                AcceptKeyGift = false;
                TotalPayDiamond = 0;
            }
            // Assets are reinitialised with Init rather than Reset, unlike the other hubs.
            Asset.Init();
            Records.Reset();
            Session.Reset();
            Friends.Reset();
            Rankings.Reset();
            Binder.Reset();

            // These process-wide singletons are cleared together with the player, so no data from
            // the previous account remains in them.
            BroadcastHub.Ins.Reset();
            MailHub.Ins.Reset();
            GiftDataHub.Ins.Reset();
            Statistics.Ins.Reset();
            TaskHub.Ins.Reset();
            LotteryHub.Ins.Reset();
            TradeHub.Ins.Reset();
            PvpData.Ins.Reset();
        }

        #endregion Util

        #region Update

        /// <summary>
        /// There is no duplicate check: adding the same open ID twice lists it twice, and SyncData
        /// then sends it twice.
        /// </summary>
        public void AddSocialContact(SocialData info)
        {
            _SocialContacts.Add(info);
        }

        #endregion Update

        #region NetPacks

        #region Special Operations

        /// <remarks>
        /// Assert GameServer and LoginServer both know:
        ///     1.Player registered before
        ///     2.Player registered before, but in another machine
        ///     3.Player's username matches the one in lobby
        ///     4.Player's username does not match the one in lobby
        ///     
        /// </remarks>
        public class SyncData : QsSyncOperation
        {
            /// <summary>
            /// Pulls the role's full state from the server. The checkData flag goes to the base
            /// class; when true, ProcessResponse compares local name, coins and diamonds with the
            /// server's before overwriting them.
            /// </summary>
            public SyncData(bool checkData)
                : base(checkData)
            {
                _ModID   = Mod.RoleMod_Role;
                _ReqID   = Cmd.RoleCmd_Role_ReqInfoCmd;
                _RspID   = Cmd.RoleCmd_Role_RspInfoCmd;
            }

            protected override ReqPack PrepareRequest()
            {
                // The base builds the request pack, which is cast to the role-info request type
                // used here.
                ReqRolePack.ReqRoleInfo _ReqPack = (ReqRolePack.ReqRoleInfo)base.PrepareRequest();
                // A tourist sends exactly one friend entry, carrying the device ID as its open_id.
                // Other logins send one entry per social contact in list order, and an empty list
                // sends a zero-length array.
                if (Player.Ins._LoginState == Player.ELoginState.Tourist)
                {
                    _ReqPack.friendList = new ReqRolePack.ReqFriendInfo[1];
                    _ReqPack.friendList[0] = new ReqRolePack.ReqFriendInfo();
                    _ReqPack.friendList[0].open_id = Player.Ins.DeviceID;
                }
                else
                {
                    int _Num = Player.Ins.SocialContacts.Count;
                    ReqRolePack.ReqFriendInfo[] _FriendInfo = new ReqRolePack.ReqFriendInfo[_Num];
                    for (int i = 0; i < _Num; ++i)
                    {
                        ReqRolePack.ReqFriendInfo _FriendReqPack = new ReqRolePack.ReqFriendInfo();

                        SocialData _SocialData = Player.Ins.SocialContacts[i];
                        _FriendReqPack.open_id = _SocialData.OpenId;

                        _FriendInfo[i] = _FriendReqPack;
                        Debuger.Log("Friend " + _SocialData.OpenId + " nickName = " + _SocialData.NickName);
                    }
                    _ReqPack.friendList = _FriendInfo;
                }


                return _ReqPack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspRolePack.RspRoleInfo _RspPack = (RspRolePack.RspRoleInfo)pack;

                // These hub objects are updated in place below.
                MediumData _CoinAsset    = Player.Ins.Asset.Coin;
                MediumData _DiamondAsset = Player.Ins.Asset.Diamond;
                KeyData    _KeyAsset    = Player.Ins.Asset.Key;

                // 以实际客户端收到服务器系统时间为准
                Player.Ins.DailyRefreshTime = _RspPack.refreshTime + 5;

                // The comparisons run before the assignments below, so they test the client's
                // values against the server's.
                if (_CheckData == true)
                {
                    AssertEqual(Player.Ins.NickName, _RspPack.roleName);
                    AssertEqual(_CoinAsset.Number, _RspPack.gold);
                    AssertEqual(_DiamondAsset.Number, _RspPack.diamond);
                }

                Player.Ins.NickName       = _RspPack.roleName;
                Player.Ins.PortraitId     = _RspPack.pic;
                Player.Ins.AcceptKeyGift  = _RspPack.acceptKeyGift;

                Player.Ins.FirstRechargeState = _RspPack.firstPay;
                Player.Ins.TotalPayDiamond = _RspPack.totalPay;
                // VipLevel is set before VipGift is replaced, so the marks made by the setter land
                // in the old array and the server's vipGift array becomes the final state.
                Player.Ins.VipLevel = _RspPack.vipLevel;
                Player.Ins.VipGift = _RspPack.vipGift;

                _CoinAsset.Number    = _RspPack.gold;
                _DiamondAsset.Number = _RspPack.diamond;
                _KeyAsset.Number     = _RspPack.curKey;
                _KeyAsset.NumberMax  = _RspPack.maxKey;
                // Hands the server's keyTime to the key asset for its next regeneration sync.
                _KeyAsset.SetNextSyncTime(_RspPack.keyTime);

                // Tracks the created user once per registration: the flag is cleared right after
                // tracking, so a later sync does not report it again.
                if (Player.Ins.isNewRegister == true)
                {
                    ChannelSDKManage.Tracker.TrackCreateUser(_RspPack.roleName, QsTimeUtil.ServerTimeStamp, _RspPack.diamond, 1);
                    Player.Ins.isNewRegister = false;
                }
            }

            /// <summary>
            /// Fills the same fields from MockServer values instead of a response. The daily
            /// refresh is set 60*60*24 = 86400 ahead of the current server stamp, and the key cap
            /// comes from the asset's prototype model.
            /// </summary>
            protected override void MockResponse()
            {
                Player.Ins._NickName = "Moon";

                MediumData _CoinAsset    = Player.Ins.Asset.Coin;
                MediumData _DiamondAsset = Player.Ins.Asset.Diamond;
                KeyData    _KeyAsset    = Player.Ins.Asset.Key;

                _CoinAsset.Number    = MockServer.Ins.CoinCnt;
                _DiamondAsset.Number = MockServer.Ins.DiamondCnt;
                Player.Ins.DailyRefreshTime = QsTimeUtil.ServerTimeStamp + 60 * 60 * 24;

                _KeyAsset.Number         = MockServer.Ins.KeyCnt;
                _KeyAsset.NumberMax      = ((_KeyAsset.Prototype as FendaTix.MediumModel).NumberMax);
                _KeyAsset.SetNextSyncTime(MockServer.Ins.KeyNextGenInterval);
            }
        }

        /// <summary>
        /// Also serves internally.
        /// </summary>
        public class RegisterOp : QsNetOperation
        {
            /// <summary>
            /// Holds the server's return code for the caller to read after the response. It is not
            /// interpreted here.
            /// </summary>
            public byte m_RetCode;
            private string m_Name;

            public RegisterOp(string name)
            {
                _ModID   = Mod.LoginMod_Login;
                _ReqID   = Cmd.LoginCmd_RegisterReqCmd;
                _RspID   = Cmd.LoginCmd_RegisterRspCmd;
                m_Name   = name;
            }

            /// <summary>
            /// Refuses to start while this operation is already transferring, recording
            /// EOperationInProcess.
            /// </summary>
            public override bool CanExecute()
            {
                if (_OpState == OpState.Transfer)
                {
                    _ErrCode.SetError(QsNetError.EOperationInProcess);
                    return false;
                }

                return true;
            }

            protected override ReqPack PrepareRequest()
            {
                ReqLoginPack.ReqRegister reqPack = (ReqLoginPack.ReqRegister)base.PrepareRequest();

                reqPack.name = m_Name;

                return reqPack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                // The base handling runs first, then the register response's code is stored.
                base.ProcessResponse(pack);
                RspLoginPack.RspRegister rspPack = (RspLoginPack.RspRegister)pack;

                m_RetCode = rspPack.retCode;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
            }
        }
        /// <summary>
        /// Login a player.
        /// </summary>
        public class LoginOp : QsNetOperation
        {
            /// <summary>
            /// Set when the server answers with retCode 2. OnSuccess then leaves the login state
            /// unchanged, so the caller can decide whether to bind the tourist account.
            /// </summary>
            protected bool _ConfirmBindingTourist = false;
            protected bool _isNewUser = false;
            public bool isNewUser
            {
                get { return _isNewUser; }
            }
            public bool ConfirmBindingTourist
            {
                get
                {
                    return _ConfirmBindingTourist;
                }
            }

            public CommonDef.ELoginModel LoginModel
            {
                get { return _loginModel; }
            }

            /// <summary>
            /// Subclasses set _loginModel in their constructors; LoginOp used on its own keeps the
            /// enum's default model.
            /// </summary>
            public LoginOp()
            {
                _ModID = Mod.LoginMod_Login;
                _ReqID = Cmd.LoginCmd_LoginReqCmd;
                _RspID = Cmd.LoginCmd_LoginRspCmd;

                // The unique operation ID and the disabled mock delay apply to every login
                // subclass, including BindTourist.
                UniqueOperationId = 1;
                MockSimulateDelay = false;
            }

            protected CommonDef.ELoginModel _loginModel;

            public override bool CanExecute()
            {
                // 登录操作是唯一的，不允许和别的操作并发执行
                if (_OpState == OpState.Transfer)
                {
                    _ErrCode.SetError(QsNetError.EOperationInProcess);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The player ID is always sent as 0. The other fields are built from device details,
            /// for example resolution "1080X1920" and memory "4096M".
            /// </summary>
            protected override ReqPack PrepareRequest()
            {
                ReqLoginPack.ReqUserLogin _ReqPack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();
                _ReqPack.playerID           = (int)0;
                _ReqPack.phoneMode          = SystemInfo.deviceType + "-" + SystemInfo.deviceModel;
                _ReqPack.cpu                = SystemInfo.processorType + "-" + SystemInfo.processorCount + "Core";
                _ReqPack.gpu                = SystemInfo.graphicsDeviceName + "-" + SystemInfo.graphicsMemorySize + "M-" + Benchmark.Score;
                _ReqPack.memSize            = SystemInfo.systemMemorySize + "M";
                _ReqPack.resolution         = ScreenResolution.Instance.NativeWidth + "X" + ScreenResolution.Instance.NativeHeight;
                _ReqPack.osVersion          = SystemInfo.operatingSystem;
                _ReqPack.socketID           = GameMeta.ChannelID;
                _ReqPack.model              = (byte)_loginModel;
                // Any running diamond query is stopped before logging in, with false passed as its
                // argument.
                QueryDiamondUpdater.Ins.EndQueryDiamond(false);//登陆时终止查询

                return _ReqPack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);

                RspLoginPack.RspUserLogin _RspPack = (RspLoginPack.RspUserLogin)pack;

                // Assigns the private field directly, because PlayerID has no setter.
                Player.Ins._PlayerID  = _RspPack.playerID;
                Player.Ins.NickName   = _RspPack.roleName;
                Player.Ins.ServerID   = _RspPack.svr_name;
                // Server time from here on drives QsTimeUtil.ServerTimeStamp, which
                // hasAnyHotUpdateActivities and the mock sync read.
                QsTimeUtil.ServerTimeStamp = _RspPack.serverTime;
                _ConfirmBindingTourist  = (_RspPack.retCode == (byte)2);
                _isNewUser = _RspPack.isNewUser;
            }

            protected override void MockResponse()
            {
                // The mock login sets only the player ID; every other field keeps its current
                // value.
                Player.Ins._PlayerID = 9527;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();

                DataUtilities.Log("Login as " + Player.Ins.PlayerID + "\tServerID=" + Player.Ins.ServerID);
                // Maps each login model to the matching login state. A model with no case leaves
                // the state unchanged, and so does a pending binding confirmation.
                if (_ConfirmBindingTourist == false)
                {
                    switch(_loginModel)
                    {
                        case CommonDef.ELoginModel.eTourist:
                            Player.Ins._LoginState = Player.ELoginState.Tourist;
                            break;
                        case CommonDef.ELoginModel.eShouQ:
                            Player.Ins._LoginState = Player.ELoginState.ShouQ;
                            break;
                        case CommonDef.ELoginModel.eWeixin:
                            Player.Ins._LoginState = Player.ELoginState.WeiXin;
                            break;
                        case CommonDef.ELoginModel.eGameCenter:
                            Player.Ins._LoginState = Player.ELoginState.GameCenter;
                            break;
                        case CommonDef.ELoginModel.eAiSi:
                            Player.Ins._LoginState = Player.ELoginState.AiSi;
                            break;
                        case CommonDef.ELoginModel.eXKY:
                            Player.Ins._LoginState = Player.ELoginState.XKY;
                            break;
                        case CommonDef.ELoginModel.eXY:
                            Player.Ins._LoginState = Player.ELoginState.XY;
                            break;
                        case CommonDef.ELoginModel.eGHW:
                            Player.Ins._LoginState = Player.ELoginState.GHW;
                            break;
                        default:
                            break;
                    }
                }
                // The player and server IDs go to analytics and the channel SDK even when a
                // binding confirmation is pending.
                DCAccount.login(Player.Ins.PlayerID.ToString(), Player.Ins.ServerID);
                ChannelSDKManage.Instance.SetServerId(Player.Ins.ServerID);
                ChannelSDKManage.Instance.SetGameUserId(Player.Ins.PlayerID.ToString());

            }
        }

        /// <summary>
        /// Logs in with no third-party account. The auth string uses whatever deviceID the base
        /// request carries, a fixed name "guestuser" and picture 1.
        /// </summary>
        public class LoginAsTourist : LoginOp
        {
            public LoginAsTourist()
            {
                _loginModel = CommonDef.ELoginModel.eTourist;
            }

            protected override ReqPack PrepareRequest()
            {
                // deviceID=x&name=name&pic=x
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID="  + pack.deviceID         +
                                  "&Name="   + "guestuser"           +
                                  "&Pic="    + 1                     + 
                                  "&Time="   + QsTimeUtil.LocalTimeStamp;
                // The signature is the MD5 of AuthInfo with a fixed suffix appended; the result is
                // "OpenID=...&Name=guestuser&Pic=1&Time=<stamp>&MD5=<hash>".
                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                // OpenInfo is set while the request is prepared, before any response arrives, so
                // PortraitTex switches to this social record right away.
                Player.Ins.OpenInfo = new SocialData(pack.deviceID, string.Empty, string.Empty, (QsTimeUtil.LocalTimeStamp) + "" );
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                base.ProcessResponse(pack);
            }

            /// <summary>
            /// Replaces the contacts with one entry per row of FakeSocialInfo: open IDs "Friend0",
            /// "Friend1" and so on, with the name from column 0 and the picture URL from column 1.
            /// </summary>
            protected override void MockResponse()
            {
                base.MockResponse();

                // 腾讯的好友数据
                Player.Ins.SocialContacts.Clear();
                for (Int32 i = 0; i < MockServer.Ins.FakeSocialInfo.GetLength(0); i++)
                {
                    string _open_id      = "Friend" + i.ToString();
                    string _name         = MockServer.Ins.FakeSocialInfo[i, 0];
                    string _pictureURL   = MockServer.Ins.FakeSocialInfo[i, 1];
                    string _down_time    = "hahahahah";

                    SocialData _SocialInfo = new SocialData(_open_id, _name, _pictureURL, _down_time);
                    Player.Ins.AddSocialContact(_SocialInfo);
                }
            }
        }

        /// <summary>
        /// The open ID, name and picture are copied when the operation is constructed, so later
        /// changes to openInfo do not affect the request.
        /// </summary>
        public class LoginAsQQ : LoginOp
        {
            protected string _openID, _nickName, _pic;
            private Player.PayParams _payParam = null;

            public LoginAsQQ(SocialData openInfo, Player.PayParams payParam)
            {
                _openID   = openInfo.OpenId;
                _nickName = openInfo.NickName;
                _pic      = openInfo.PictureURL;
                _payParam = payParam;
                _loginModel = CommonDef.ELoginModel.eShouQ;

            }

            protected override ReqPack PrepareRequest()
            {
                // deviceID=x&name=name&pic=x
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID=" + _openID +
                                  "&Name=" + _nickName +
                                  "&Pic=" + _pic +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                // A null payParam leaves the request's pay parameters exactly as the base built
                // them.
                if (_payParam != null)
                {
                    pack.payParam.accessToken = _payParam.accessToken;
                    pack.payParam.payToken = _payParam.payToken;
                    pack.payParam.pf = _payParam.pf;
                    pack.payParam.pfKey = _payParam.pfKey;
                }

                return pack;
            }

        }


        /// <summary>
        /// Builds the same signed request as LoginAsQQ but with the WeiXin login model; the
        /// identity fields are copied when the operation is constructed.
        /// </summary>
        public class LoginAsWX : LoginOp
        {
            protected string _openID, _nickName, _pic;
            private Player.PayParams _payParam = null;

            public LoginAsWX(SocialData openInfo, Player.PayParams payParam)
            {
                _openID = openInfo.OpenId;
                _nickName = openInfo.NickName;
                _pic = openInfo.PictureURL;
                _payParam = payParam;
                _loginModel = CommonDef.ELoginModel.eWeixin;
            }

            protected override ReqPack PrepareRequest()
            {
                // deviceID=x&name=name&pic=x
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID=" + _openID +
                                  "&Name=" + _nickName +
                                  "&Pic=" + _pic +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                // Copies the four pay fields only when pay parameters were supplied.
                if (_payParam != null)
                {
                    pack.payParam.accessToken = _payParam.accessToken;
                    pack.payParam.payToken = _payParam.payToken;
                    pack.payParam.pf = _payParam.pf;
                    pack.payParam.pfKey = _payParam.pfKey;
                }
                return pack;
            }

        }

        /// <summary>
        /// Signs with the open ID and name and a single space in the Pic field; the token travels
        /// as the pay access token.
        /// </summary>
        public class LoginAsAiSi : LoginOp
        {
            protected string _openID, _nickName;
            protected string _tokenKey;

            public LoginAsAiSi(string openID, string nickName, string tokenKey)
            {
                Debuger.Log("LoginAsAiSi " + openID + "," + nickName);
                _openID = openID;
                _nickName = nickName;
                _tokenKey = tokenKey;
                _loginModel = CommonDef.ELoginModel.eAiSi;
            }

            protected override ReqPack PrepareRequest()
            {
                // deviceID=x&name=name&pic=x
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID=" + _openID +
                                  "&Name=" + _nickName +
                                  "&Pic= " +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                // A null token leaves the access token as the base built it.
                if (_tokenKey != null)
                {
                    pack.payParam.accessToken = _tokenKey;
                }
                return pack;
            }

        }

        /// <summary>
        /// Uses the eXKY model. Open ID, name and picture are all single spaces in the auth string,
        /// so only the timestamp and the token set this request apart.
        /// </summary>
        public class LoginAsX : LoginOp
        {
            protected string _tokenKey;

            public LoginAsX(string tokenKey)
            {
                Debuger.Log("LoginAsX");
                _tokenKey = tokenKey;
                _loginModel = CommonDef.ELoginModel.eXKY;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID=" + " " +
                                  "&Name=" + " " +
                                  "&Pic= " +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                if (_tokenKey != null)
                {
                    pack.payParam.accessToken = _tokenKey;
                }
                return pack;
            }

        }

        /// <summary>
        /// Uses the eXY model. Each auth value begins with a space, for example "OpenID=
        /// abc&amp;Name= &amp;Pic= &amp;Time=100".
        /// </summary>
        public class LoginAsXY : LoginOp
        {
            protected string _tokenKey;
            protected string _openID;

            public LoginAsXY(string tokenKey, string openID)
            {
                Debuger.Log("LoginAsX " + openID);
                _tokenKey = tokenKey;
                _openID = openID;
                _loginModel = CommonDef.ELoginModel.eXY;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID= " + _openID +
                                  "&Name= " +
                                  "&Pic= " +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                if (_tokenKey != null)
                {
                    pack.payParam.accessToken = _tokenKey;
                }
                return pack;
            }

        }

        /// <summary>
        /// Uses the eGHW model and signs the same way as LoginAsXY, with the open ID preceded by a
        /// space.
        /// </summary>
        public class LoginAsGHW : LoginOp
        {
            protected string _tokenKey;
            protected string _openID;

            public LoginAsGHW(string tokenKey, string openID)
            {
                Debuger.Log("LoginAsGHW " + openID);
                _tokenKey = tokenKey;
                _openID = openID;
                _loginModel = CommonDef.ELoginModel.eGHW;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID= " + _openID +
                                  "&Name= " +
                                  "&Pic= " +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                if (_tokenKey != null)
                {
                    pack.payParam.accessToken = _tokenKey;
                }
                return pack;
            }

        }

        /// <summary>
        /// Uses the GameCenter model and signs with the open ID, name and picture; no pay
        /// parameters are added.
        /// </summary>
        public class LoginAsGC : LoginOp
        {
            protected string _openID, _nickName, _pic;

            public LoginAsGC(SocialData openInfo)
            {
                _openID = openInfo.OpenId;
                _nickName = openInfo.NickName;
                _pic = openInfo.PictureURL;
                _loginModel = CommonDef.ELoginModel.eGameCenter;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();

                // sign
                string AuthInfo = "OpenID=" + _openID +
                                  "&Name=" + _nickName +
                                  "&Pic=" + _pic +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");

                Debuger.Log("AccountLobbyPage = " + pack.ToString());

                return pack;
            }
        }

        /// <summary>
        /// Sends the login command again with a caller-chosen model and a bind flag. Because it
        /// derives from LoginOp, a successful bind also sets the login state from that model. The
        /// social data must be non-null, since PrepareRequest reads it directly.
        /// </summary>
        public class BindTourist : LoginOp
        {
            private bool isBind;

            private SocialData social;
            private Player.PayParams paypar;

            public BindTourist(bool bind, CommonDef.ELoginModel model, SocialData data, Player.PayParams payp)
            {
                _ModID = Mod.LoginMod_Login;
                _ReqID = Cmd.LoginCmd_LoginReqCmd;
                _RspID = Cmd.LoginCmd_LoginRspCmd;
                isBind = bind;
                _loginModel = model;
                social = data;
                paypar = payp;
            }
            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqUserLogin)base.PrepareRequest();
                string AuthInfo = "OpenID=" + social.OpenId +
                                  "&Name=" + social.NickName +
                                  "&Pic=" + social.PictureURL +
                                  "&Time=" + QsTimeUtil.LocalTimeStamp;

                pack.auth = AuthInfo + "&MD5=" + QsEncryptUtil.MD5Encrypt(AuthInfo + "SIGN_SALT_PLACEHOLDER");
                // The bind flag goes out as 1 for true and 0 for false.
                pack.isBind = isBind ? (byte)1 : (byte)0;
                if (paypar != null)
                {
                    pack.payParam.accessToken = paypar.accessToken;
                    pack.payParam.payToken = paypar.payToken;
                    pack.payParam.pf = paypar.pf;
                    pack.payParam.pfKey = paypar.pfKey;
                }
                DataUtilities.Log(string.Format("Bind tourist {0}: type: {1}, social {2}, {3}, {4}",
                       isBind, _loginModel, social.OpenId, social.NickName, social.PictureURL)) ;

                return pack;
            }
        }

        /// <summary>
        /// Sends only the new access token. It is built with base(false), and no local state
        /// changes on success.
        /// </summary>
        public class RefreshWXAccessToken : QsSyncOperation
        {
            private string _accessToken;

            public RefreshWXAccessToken(string accessToken) : base(false)
            {
                _ModID = Mod.LoginMod_Login;
                _ReqID = Cmd.LoginCmd_RefreshAccesTokenReq;
                _RspID = Cmd.LoginCmd_RefreshAccesTokenRsp;
                _accessToken = accessToken;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqRefreshWXAccesToken)base.PrepareRequest();
                pack.accessToken = _accessToken;
                return pack;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
            }

        }
        /// <summary>
        /// Serves internally.
        /// </summary>
        public class SetPlayerOption : QsNetOperation
        {
            /// <summary>
            /// The local AcceptKeyGift changes only in OnSuccess, so a failed request leaves the
            /// player's value as it was.
            /// </summary>
            private bool _AcceptKeyGift;

            public SetPlayerOption(bool accept)
            {
                _ModID    = Mod.RoleMod_Role;
                _ReqID    = Cmd.RoleCmd_Role_ReqSetSelfCmd;
                _RspID    = Cmd.RoleCmd_Role_SetSelfRspCmd;
                _AcceptKeyGift = accept;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqRolePack.ReqSetRoleInfo)base.PrepareRequest();
                pack.acceptKeyGift = _AcceptKeyGift;

                return pack;
            }

            protected override void OnSuccess()
            {
                base.OnSuccess();
				
				Player.Ins.AcceptKeyGift = _AcceptKeyGift;
            }
        }

        #endregion Special Operations

        #region Party

        /// <summary>
        /// Reads the current diamond count, VIP level and total payment from the server and detects
        /// when a pending recharge has arrived.
        /// </summary>
        public class QueryDiamond : QsSyncOperation
        {
            public QueryDiamond()
                : base(false)
            {
                _ModID = 108;
                _ReqID = 16006;
                _RspID = 46006;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqLoginPack.ReqQueryDiamond)base.PrepareRequest();
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspLoginPack.RspQueryDiamond rsp = (RspLoginPack.RspQueryDiamond)pack;
                MediumData _DiamondAsset = Player.Ins.Asset.Diamond;
                _DiamondAsset.Number = rsp.diamond;
                // The level is compared before it is assigned, so tracking fires only when the VIP
                // level goes up.
                if(Player.Ins.VipLevel < rsp.vipLevel)
                    ChannelSDKManage.Tracker.TrackUserInfoUpdate(GHWTracker.UserInfoType.UserVipLevel, rsp.vipLevel.ToString());
                Player.Ins.VipLevel = rsp.vipLevel;
                Player.Ins.TotalPayDiamond = rsp.totalPay;
                // QueryDiamondUpdater decides from the new count whether the recharge has arrived.
                // Only then is the first recharge moved from 0 to 1 and the query ended with true.
                if (QueryDiamondUpdater.Ins.isDiamondArrived(rsp.diamond))
                {
                    //第一次充值检查
                    if(Player.Ins.FirstRechargeState == 0)
                    {
                        Debuger.Log("QueryDiamond FirstRechargeState=1");
                        Player.Ins.FirstRechargeState = 1;
                    }
                    QueryDiamondUpdater.Ins.EndQueryDiamond(true);
                }
                Debuger.Log("Query Diamond " + rsp.diamond);
            }
        }
        #endregion

        /// <summary>
        /// ids and values are parallel arrays read by index. Each pair is added to the assets and
        /// also kept in m_Rewards for the caller to show.
        /// </summary>
        public class GetFirstPayAward : QsNetOperation
        {
            public List<LotteryRewardPage.RewardInfo> m_Rewards;
            public GetFirstPayAward()
            {
                _ModID = 108;
                _ReqID = 16007;
                _RspID = 46007;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqMallPack.ReqGetFirstPay)base.PrepareRequest();
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspMallPack.RspGetFirstPay _RspPack = (RspMallPack.RspGetFirstPay)pack;
                //FirstPay在此用来记录玩家得到了首冲大礼
                Player.Ins.FirstRechargeState = _RspPack.firstPay;
                Debuger.Log("GetFirstPayAward FirstRechargeState=" + _RspPack.firstPay);
                m_Rewards = new List<LotteryRewardPage.RewardInfo>();
                for (int i = 0; i < _RspPack.ids.Length; i++ )
                {
                    int rewardID = _RspPack.ids[i];
                    int rewardValue = _RspPack.values[i];

                    Player.Ins.Asset.Add(rewardID, rewardValue, string.Empty);
                    LotteryRewardPage.RewardInfo _Info = new LotteryRewardPage.RewardInfo();
                    _Info.RewardID = rewardID;
                    _Info.RewardParam = rewardValue;
                    m_Rewards.Add(_Info);
                }

                // Daily tasks are rechecked after the assets change.
                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

        /// <summary>
        /// Claims the gift of one VIP level. The server's vip field picks the cost entry and the
        /// slot to mark claimed, while the log text uses the requested level.
        /// </summary>
        public class GetVipGiftOp : QsNetOperation
        {
            private int vipLevel;
            public List<LotteryRewardPage.RewardInfo> m_Rewards;

            public GetVipGiftOp(int vipLevel)
            {
                _ModID = 108;
                _ReqID = 16010;
                _RspID = 46010;
                this.vipLevel = vipLevel;
            }

            protected override ReqPack PrepareRequest()
            {
                var pack = (ReqMallPack.ReqGetVipGift) base.PrepareRequest();
                pack.vip = vipLevel;
                return pack;
            }

            protected override void ProcessResponse(RspPack pack)
            {
                RspMallPack.RspGetVipGift _RspPack = (RspMallPack.RspGetVipGift)pack;

                VipLevelInfo.VipEntry entry = VipLevelInfo.Ins.vipLevelMap[_RspPack.vip];

                string cost_desc = string.Format("Buy gift of vip{0}", vipLevel);
                // 消耗钻石
                Player.Ins.Asset.Del(10002, entry.giftCostRealDiamond, cost_desc);
                // Marks the server-confirmed level as 2, which removes it from canGetVipGift.
                Player.Ins.setVipGiftDone(_RspPack.vip);

                m_Rewards = new List<LotteryRewardPage.RewardInfo>();
                for (int i = 0; i < _RspPack.ids.Length; i++)
                {
                    int rewardID = _RspPack.ids[i];
                    int rewardValue = _RspPack.values[i];

                    Player.Ins.Asset.Add(rewardID, rewardValue, cost_desc);
                    LotteryRewardPage.RewardInfo _Info = new LotteryRewardPage.RewardInfo();
                    _Info.RewardID = rewardID;
                    _Info.RewardParam = rewardValue;
                    m_Rewards.Add(_Info);
                }

                TaskHub.Ins.CheckDailyTaskCompleted();
            }
        }

        #endregion NetPacks
    }
}
