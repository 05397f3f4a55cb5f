/*
 * Drives the login screen from the SDK login call through the server connection, account login,
 * optional tourist binding and full data sync, then into either the main UI or a first battle.
 * Control moves by callbacks: PrepareLogin starts a connection, OnUpdate polls it against a
 * timeout, and each network operation is handed to WaitOperation with the next step as its
 * continuation (DoLogin, LoginToQsServerDone, SyncAllData, LoadScene, EnterBattleCallback). Any
 * failed step goes through handleLoginFail, whose message box reloads the login scene. Auto login
 * and the temporary-account button do nothing until PopUpAnnouncementPage has set the shared
 * static announcement flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxvaZo;

public class AccountLobbyPage : BasePage
{   
    /// <summary>
    /// Static and set true in Start; nothing in this class resets it.
    /// </summary>
    public static bool LoginLoaded = false;

    public NetStartTest m_Network;
    public UILabel m_ProgressLabel;
    public GameObject m_ButtonsMSDK;
    public GameObject m_ButtonsTouristOnly;
    public DynamicTextAsset m_Text;
    public DynamicTextAsset m_LoginErrorUtil;
    public UILabel m_VersionLabel;

    /// <summary>
    /// Shown on the progress label while the SDK login or the server connection is in progress.
    /// </summary>
    public string m_LoginText, m_AutoLoginText;
    public string m_BindingTouristConfirm, m_BindingTouristYes, m_BindingTouristNo;
    public string m_GameCenterLoginFail;

    public GameObject m_QQDimmer;
    public RegisterBox m_RegisterBox;
    public DisclaimerBox m_DisclaimerBox;

    /// <summary>
    /// The lines of m_Text and m_LoginErrorUtil, split in Start; Windows or Unix line endings both
    /// work, and blank lines are dropped and take no index, so the order of non-empty lines in each
    /// asset defines what each index means.
    /// </summary>
    private string[] m_ProgressText;
    private string[] m_LoginErrorText;


    public string GetLoginError(int idx) {
        if (idx < 0 || idx >= m_LoginErrorText.Length) {
            idx = 0;
        }
        return m_LoginErrorText[idx];
    }

    /// <summary>
    /// Seconds of unscaled time OnUpdate waits for the socket after PrepareLogin before showing the
    /// network error.
    /// </summary>
    public int m_ConnectionTimeout = 10;

    // 在此设置掉线时间。应用程序进入后台后，可发回Pack的时间，超时后socket由Ping包检测认证为掉线
    public int m_MsdkTimeout = 10;

    // 指导战斗
    public int m_FirstBattleFieldID = 101001; // First Battle Field

    // ============= Common Frameworks =============
    public override void Awake() {
        base.Awake();
        // Ins is set in Awake so the page can be reached from other objects by the time their
        // Start methods run.
        Ins = this;
    }

    public override void Start() {
        m_WaitConnection = false;
        LoginLoaded = true;
        m_VersionLabel.text = GameMeta.Version;

        m_ProgressText = m_Text.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        m_LoginErrorText = m_LoginErrorUtil.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        // base.Start runs only after both text arrays exist, and the outside auto login follows
        // it.
        base.Start();
        // The flag is set by SetAutoLoginFromOutside and consumed once here; TryAutoLogin still
        // returns early unless the announcement flag is already set.
        if (isAutoLoginFromOutside) {
            TryAutoLogin();
            isAutoLoginFromOutside = false;
        }
    }

    protected override void OnUpdate() {
        base.OnUpdate();

        // Gives up on an SDK screen once m_MsdkTimeout seconds have passed since DisableQQDimmer
        // stamped m_MsdkStartTime; the value -1 from StartLoginProgress, or the initial 0,
        // disables the check. The buttons come back so the user can retry.
        if (isInMSDKUI && m_MsdkStartTime > 0 && Time.unscaledTime > (m_MsdkStartTime + m_MsdkTimeout)) {
            m_QQDimmer.SetActive(false);
            isInMSDKUI = false;
            m_WaitConnection = false;
            m_ProgressLabel.gameObject.SetActive(false);
            ShowButtons(true);
        }

        if (m_WaitConnection) {
            // Within the window, e.g. start 5.0 and timeout 10 means polling until 15.0, the label
            // is refreshed each frame and the login starts as soon as the socket reports
            // connected; clearing m_WaitConnection keeps StartLoginProgress from running twice.
            if (Time.unscaledTime < m_ConnectionStartTime + m_ConnectionTimeout) {
                if (ChannelSDKManage.Instance.IsAutoLogin()) {
                    m_ProgressLabel.text = m_LoginText;
                } else {
                    m_ProgressLabel.text = m_AutoLoginText;
                }

                if (NetManager.Instance().IsConnected()) {
                    StartLoginProgress();
                    m_WaitConnection = false;
                }
            } else {
                // On timeout the wait ends, the detailed connection state is uploaded, and the OK
                // button of the error box retries through TryAutoLogin.
                m_WaitConnection = false;
                m_ProgressLabel.gameObject.SetActive(false);
                // upload log
                HttpLogger.LogPacket packet = HttpLogger.CreateLogPacket(
                    10002,
                    "Login:" + NetManager.Instance().GetDetailState(), false);
                HttpLogger.Ins.SendLog(packet);
                MessageboxManage.Instance.ShowOK(GetLoginError(ELoginFailReason.NetDisable), new EventDelegate(TryAutoLogin), MessageBox.TitleMode.Notice);
            }
        }
    }

    public void ReloadLoginScene() {
        // Player data and the page manager are reset before the current scene reloads, so the next
        // login starts over.
        Player.Ins.ResetAllData(true);
        PageManager.Reset();
        Application.LoadLevel(Application.loadedLevelName);
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 公告页面展示
    public void PopUpAnnouncementPage() {
        // Setting the flag first unlocks TryAutoLogin; with no announcement contents auto login
        // starts at once, otherwise the announcement page is popped up instead.
        _AnnouncementDisplayed = true;
        if (SysAnnouncementPage.s_Contents.Count > 0) {
            m_PageManager.PopUp(SysAnnouncementPage.Ins, null);
        } else {
            TryAutoLogin();
        }
    }

    public void TryAutoLogin() {
        if (!_AnnouncementDisplayed) {
            return;
        }
        Debuger.Log("trying TryAutoLogin ... ");

        // Only shows progress and starts the channel SDK login; the server connection is started
        // by PrepareLogin, reached through doLoginAfterSDKLoginSuc or OnPlayWithTemporaryAccount.
        m_ProgressLabel.text = m_LoginText;
        m_ProgressLabel.gameObject.SetActive(true);
        ChannelSDKManage.Instance.Login();
    }

    public void SetAutoLoginFromOutside() {
        isAutoLoginFromOutside = true;
    }

    public static bool IsAnnouncementDisplayed {
        get { return _AnnouncementDisplayed; }
    }

    /// <summary>
    /// Shared failure path for every login step: title and showDesc are shown in a box whose OK
    /// reloads the login scene, while failDesc is only logged and uploaded.
    /// </summary>
    public void handleLoginFail(string showTitle, string showDesc, string failDesc) { 
        m_QQDimmer.SetActive(false);
        Debuger.LogError(showDesc + " " + failDesc);
        string message = showTitle + "\n" + showDesc;
        MessageboxManage.Instance.ShowOK(message, new EventDelegate(ReloadLoginScene), MessageBox.TitleMode.Notice);

        // upload log
        if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLogin")) {
            // The failure report is sent only while "KeyFirstLogin" is not done; setDone then
            // stops any later START, FAIL or SUCCESS report under that key.
            HttpLogger.LogPacket tempPacket = HttpLogger.CreateLogPacket(
                10001,
                "FAIL:" + showTitle + "\n" + failDesc, true);
            HttpLogger.Ins.SendLog(tempPacket);
            IxvaZo.FirstLogData.Ins.setDone("KeyFirstLogin");
        }
    }

    /// <summary>
    /// Hides the buttons, clears player data, connects to the main server and arms the OnUpdate
    /// connection wait.
    /// </summary>
    private void PrepareLogin() {
        ShowButtons(false);

        m_ProgressLabel.gameObject.SetActive(true);

        Player.Ins.ResetAllData(true);
        m_Network.ConnectNetwork(RuntimeGlobalVariables.MainServerIP, RuntimeGlobalVariables.MainServerPort);
        m_WaitConnection = true;
        // Because not waiting for the full update, we need to get the unscaled time which is not affected by pausing or scaling 
        m_ConnectionStartTime = Time.unscaledTime;

        // upload log
        if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLogin")) {
            // START is not marked done, so it is resent on each attempt until a SUCCESS or FAIL
            // report sets the key.
            HttpLogger.LogPacket tempPacket = HttpLogger.CreateLogPacket(
                10001,
                "START", false);
            HttpLogger.Ins.SendLog(tempPacket);
        }
    }

    /// <summary>
    /// Showing re-enables only the tourist buttons; hiding turns off both the SDK and the tourist
    /// button groups.
    /// </summary>
    public void ShowButtons(bool show) {
        if (show) {
            m_ButtonsTouristOnly.SetActive(true);
        } else {
            m_ButtonsMSDK.SetActive(false);
            m_ButtonsTouristOnly.SetActive(false);
        }
    }

    public void doLoginAfterSDKLoginSuc() {
        PrepareLogin();
    }

    // button
    public void onPlayWithWX() {
        if (!_AnnouncementDisplayed) {
            return;
        }
    }

    public void onPlayWithQQ() {
        if (!_AnnouncementDisplayed) {
            return;
        }
    }

    /// <summary>
    /// Starts the SDK login and the server connection together instead of waiting for a later
    /// doLoginAfterSDKLoginSuc call.
    /// </summary>
    public void OnPlayWithTemporaryAccount() {
        if (!_AnnouncementDisplayed) {
            return;
        }

        ChannelSDKManage.Instance.Login();
        PrepareLogin();
    }

    private void DoLogin(IOperation loginOp) {
        Debuger.Log("DoLogin");
        ShowButtons(false);
        m_QQDimmer.SetActive(false);

        // do login
        loginOp.Execute();
        // The operation is started before WaitOperation registers LoginToQsServerDone as its
        // completion callback.
        WaitOperation(loginOp, LoginToQsServerDone);
    }

    void OnApplicationPause(bool pause) {
        if (!pause) {
            // After resuming from the background the dimmer is dropped 0.6 seconds later, which
            // also starts the SDK timeout clock checked in OnUpdate.
            Invoke("DisableQQDimmer", 0.6f);
        }
    }
   
    private void DisableQQDimmer() {
        m_QQDimmer.SetActive(false);
        m_MsdkStartTime = Time.unscaledTime;
    }

    private void StartLoginProgress() {
        // -1 disables the SDK timeout in OnUpdate, since that check needs a positive start time.
        m_MsdkStartTime = -1f;

        IOperation op = ChannelSDKManage.Instance.GetLoginOperation();
        if (op != null) {
            DoLogin(op);
        } else {
            Debuger.LogError("StartLoginProgress get the login option failed !");
        }
    }

    private void DoBindTourist() {
        // isBinding records which branch ran, so SyncAllData can pick the matching error text and
        // skip the new-user register box. Both bind methods send BindTourist with the login model
        // saved in LoginToQsServerDone and continue at SyncAllData.
        isBinding = true;
        Player.BindTourist newOp = new Player.BindTourist(true, bindModel, Player.Ins.OpenInfo, Player.Ins.payParam);
        newOp.Execute();
        WaitOperation(newOp, SyncAllData, false);
    }

    private void DoNotBindTourist() {
        isBinding = false;
        Player.BindTourist newOp = new Player.BindTourist(false, bindModel, Player.Ins.OpenInfo, Player.Ins.payParam);
        newOp.Execute();
        WaitOperation(newOp, SyncAllData, false);
    }

    /// <summary>
    /// On success the op is kept in cacheLoginOp for the new-user check; if the server asks to
    /// confirm tourist binding, binding runs first, otherwise SyncAllData runs directly with a null
    /// op.
    /// </summary>
    private void LoginToQsServerDone(IOperation op) {
        if (op.Result.HasError) {
            MessageboxManage.Instance.Hide();
           
            string showTitle = GetLoginError(ELoginFailReason.LoginToQsServerFail);
            string failDesc = op.Result.Description;
            handleLoginFail(showTitle, failDesc, failDesc);

            return;
        }
        Player.LoginOp loginOp = op as Player.LoginOp;
        cacheLoginOp = loginOp;
        if (loginOp.ConfirmBindingTourist) {
            bindModel = loginOp.LoginModel;
            DoBindTourist();
        } else {
            SyncAllData(null);

        }
    }
  
    /// <summary>
    /// Reached with a null op from LoginToQsServerDone or with a finished bind op. A new, unbound
    /// user gets the register box instead of a sync; clearing cacheLoginOp makes the next call go
    /// straight to the full data sync, whose result LoadScene handles.
    /// </summary>
    public void SyncAllData(IOperation op = null) {
        if (op != null && op.Result.HasError) {
            MessageboxManage.Instance.Hide();
            string showTitle = GetLoginError(isBinding ? ELoginFailReason.BindTouristFail : ELoginFailReason.NoBindTouristFail);
            string failDesc = op.Result.Description;
            handleLoginFail(showTitle, failDesc, failDesc);

            return;
        } 
        if (cacheLoginOp != null && cacheLoginOp.isNewUser && !isBinding) {
            ChannelSDKManage.Tracker.TrackUserImport();
            Player.Ins.isNewRegister = true;
            NameDataConf.Ins.InitNameAsset();
            m_RegisterBox.gameObject.SetActive(true);
            cacheLoginOp = null;
            return;
        }
        QsNetOpHelper.SyncAllData newOp = new QsNetOpHelper.SyncAllData();
        newOp.Execute();
        WaitOperation(newOp, LoadScene);
    }

    private void LoadScene(IOperation op) {
        if (op.Result.HasError) {
            MessageboxManage.Instance.Hide();
            string showTitle = GetLoginError(ELoginFailReason.SyncDataFail);
            string failDesc = op.Result.Description;
            handleLoginFail(showTitle, failDesc, failDesc);

            return;
        }

        // upload log
        if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLogin")) {
            // Reaching this point counts as a successful first login, so the key is marked done.
            HttpLogger.LogPacket tempPacket = HttpLogger.CreateLogPacket(
                10001,
                "SUCCESS", false);
            HttpLogger.Ins.SendLog(tempPacket);
            IxvaZo.FirstLogData.Ins.setDone("KeyFirstLogin");
        }

        // Level reported to the SDK: no pending field gives 101063, pending field 101001 gives 0,
        // and any other gives its ProtoID minus 1, e.g. pending 101005 reports 101004.
        int curlev = 0;
        FendaTix.BattleField opField = BattleUtilities.GetPendingField(100001);
        if (opField == null) {
            curlev = 101063; //开放最高战场等级
        } else {
            if (opField.ProtoID == 101001) {
                curlev = 0;
            } else {
                curlev = opField.ProtoID - 1;
            }
        }
        ChannelSDKManage.Tracker.TrackLogin(curlev);//当前玩家的等级             
        ChannelSDKManage.Instance.SetLevel(curlev);//上传玩家角色的当前等级

        // Players who completed m_FirstBattleFieldID go straight to the main UI; everyone else is
        // sent into that battle first.
        if (BattleUtilities.GetFieldEnterState(m_FirstBattleFieldID) == EEnterable.Completed) {
            StartCoroutine(LoadMainUI());
        } else {
            // upload log
            if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLoading")) {
                HttpLogger.LogPacket tempPacket = HttpLogger.CreateLogPacket(
                    10010,
                    "START", false);
                HttpLogger.Ins.SendLog(tempPacket);
            }

            QsNetOperation newOp = new OpBattleEnter(m_FirstBattleFieldID) as QsNetOperation;
          
            newOp.Execute();
            WaitOperation(newOp, EnterBattleCallback);
        }
    }

    private void EnterBattleCallback(IOperation op) {
        if (op.Result.HasError) {
            MessageboxManage.Instance.Hide();
            string showTitle = GetLoginError(ELoginFailReason.EnterBattleFail);
            string failDesc = op.Result.Description;
            handleLoginFail(showTitle, failDesc, failDesc);           

            if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLoading")) {
                HttpLogger.LogPacket tempPacket = HttpLogger.CreateLogPacket(
                    10010,
                    "FAIL:" + op.Result.Description, true);
                HttpLogger.Ins.SendLog(tempPacket);
                IxvaZo.FirstLogData.Ins.setDone("KeyFirstLoading");
            }

            return;
        }

		// Marks the coming battle as the opening one and sets normal battle mode with level 0
		// before the game scene is loaded.
		RuntimeGlobalVariables.IsFirstGuidingBattle = true; //此时应为开场战斗 

		FendaTix.BattleField battleField = FendaTix.ModelHub.Ins.GetModel<FendaTix.BattleField>( 101001 );
		string level = "Normal_101001_" + battleField.Name;
		DCLevels.begin( level );

		RootScene.CurrentSceneMode = SceneMode.eBattleNormal;
		RootScene.CurrentLevelID = 0;

		RedirectScene.LoadLevel( RedirectScene.SceneName.MainGame, 0.3f );  //开始战斗，进入场景 
    }

    private IEnumerator LoadMainUI() {
        // Unused assets and garbage are released before MainUI loads.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if ( m_ProgressText != null && m_ProgressText.Length > 0 ) 
            m_ProgressLabel.text = m_ProgressText[0];
        MessageboxManage.Instance.CleanMessagebox();

        Debuger.Log("before LoadLevelAsync MainUI");

        AsyncOperation ao = Application.LoadLevelAsync("MainUI");
        // With activation held back, Unity stops progress at 0.9, so the loop waits for that
        // point, shows the second progress line, waits one more frame so it is drawn, then lets
        // the scene activate.
        ao.allowSceneActivation = false;
        while (!ao.isDone && ao.progress < 0.9f) {
            yield return new WaitForEndOfFrame();
        }
        if ( m_ProgressText != null && m_ProgressText.Length > 1 ) 
            m_ProgressLabel.text = m_ProgressText[1];
        yield return new WaitForEndOfFrame();
        ao.allowSceneActivation = true;
    }

    /// <summary>
    /// Armed by PrepareLogin and cleared once OnUpdate sees a connection or hits the timeout.
    /// </summary>
    private bool m_WaitConnection;
    private bool isBinding;

    private float m_ConnectionStartTime;

    private bool isAutoLoginFromOutside;
    private bool isInMSDKUI;
    private float m_MsdkStartTime;
    IxvaZo.Player.LoginOp cacheLoginOp;

    public static AccountLobbyPage Ins;

    /// <summary>
    /// Each value is an index into the non-empty lines of m_LoginErrorUtil, read through
    /// GetLoginError.
    /// </summary>
    public class ELoginFailReason
    {
        public const short UnknowFail = 0;
        public const short BindTouristFail = 1;
        public const short NoBindTouristFail = 2;
        public const short EnterBattleFail = 3;
        public const short SyncDataFail = 4;
        public const short RetrievePlatformDataFail = 5;    
        public const short LoginReqFail = 6;
        public const short LoginToQsServerFail = 7;
        public const short NetDisable = 8;
    }
    private enum ELoginType {
        Tourist,
        ShouQ,
        WeiXin,
        AutoLogin,
        AsLogin,
        XKYLogin,
        XYLogin
    }

    /// <summary>
    /// Login model copied from the LoginOp when binding is confirmed and passed to BindTourist.
    /// </summary>
    CommonDef.ELoginModel bindModel;

    /// <summary>
    /// Static, so it stays set for later instances of the page, including after ReloadLoginScene
    /// reloads the scene.
    /// </summary>
    static bool _AnnouncementDisplayed = false; // 是否显示了公告
}
