/*
 * MonoBehaviour whose public On* methods each take one string message. They split it on '|' (and
 * other separators) and turn it into calls on game singletons or on delegates that VALMETOChannel
 * installs. Awake publishes the component as Ins. m_LoginResult is filled on login success and
 * later read by VALMETOChannel.GetLoginOperation. m_LoginPlatform starts as GUEST and decides how
 * VALMETOChannel.Login behaves. payTradeDdata is set by VALMETOChannel.Pay before a purchase and
 * read again in OnPayResult.
 */
using System;
using System.Collections.Generic;
using IxvaZo;
using FendaTix;
using UnityEngine;

public class GHWSDKCallback : MonoBehaviour
{
    /// <summary>
    /// Fields of the last successful login. code through pToken are filled from the first seven '|'
    /// fields of OnLoginSuccess in order; extend is not set in this class.
    /// </summary>
    public class LoginResult
    {
        public int code;

        public string msg;

        public string userId;

        public string token;

        public string pUserId;

        public string platform;

        public string pToken;

        public string extend;
    }

    /// <summary>
    /// Set in Awake; if several components exist, the last one to wake is kept.
    /// </summary>
    public static GHWSDKCallback Ins;

    [HideInInspector]
    public LoginResultDelegate loginResult;

    [HideInInspector]
    public PayResultDelegate payResult;

    [HideInInspector]
    public BindingResultDelegate bindingResult;

    [HideInInspector]
    public GetAvailableSizeResultDelegate getAvailableSizeResult;

    /// <summary>
    /// Its token and userId are read by VALMETOChannel.GetLoginOperation to build the game-server
    /// login.
    /// </summary>
    [HideInInspector]
    public LoginResult m_LoginResult = new LoginResult();

    /// <summary>
    /// GUEST makes VALMETOChannel.Login request an anonymous SDK login. Any other value makes it
    /// report success immediately.
    /// </summary>
    [HideInInspector]
    public Platform m_LoginPlatform;

    /// <summary>
    /// Replaced by VALMETOChannel.Pay with the trade being bought, so OnPayResult credits and
    /// counts that trade.
    /// </summary>
    [HideInInspector]
    public TradeData payTradeDdata = new TradeData();

    /// <summary>
    /// Matches exact upper-case names, including GUEST; any other string, including empty, gives
    /// Platform.Unknown.
    /// </summary>
    private Platform GetLoginPlatformByName(string value)
    {
        Platform platform;
        switch (value)
        {
            case "APPLE":
                platform = Platform.APPLE;
                break;
            case "FACEBOOK":
                platform = Platform.FACEBOOK;
                break;
            case "GOOGLE":
                platform = Platform.GOOGLE;
                break;
            case "GUEST":
                platform = Platform.GUEST;
                break;
            default:
                platform = Platform.Unknown;
                break;
        }
        return platform;
    }

    private void Awake()
    {
        GHWSDKCallback.Ins = this;
        // Starting as GUEST sends the first Login through the anonymous SDK login.
        this.m_LoginPlatform = Platform.GUEST;
    }

    /// <summary>
    /// Expects "status|info". A status of "0" marks the store ready. Any other status marks it not
    /// ready and, if the MainUI scene is loaded with the store page active, stops the page waiting
    /// and shows the first line of info. For example, "1|Closed\nRetry" shows "Closed". A message
    /// without exactly two fields marks the store not ready and shows nothing.
    /// </summary>
    public void OnGetProductList(string msg)
    {
        string[] array = msg.Split('|');
        if (array.Length == 2)
        {
            if (array[0].Equals("0"))
            {
                Player.Ins.Session.StoreReady = true;
            }
            else
            {
                Player.Ins.Session.StoreReady = false;
                if (Application.loadedLevelName.Equals("MainUI") && StorePage.Ins.gameObject.activeSelf)
                {
                    StorePage.Ins.CancelWaitingForProductList();
                    StorePage.Ins.PageManager.HideWaitingBlock();
                    string[] array2 = array[1].Split('\n');
                    if (array2 != null && array2[0] != null)
                    {
                        MessageboxManage.Instance.ShowOK(array2[0], null, MessageBox.TitleMode.Notice);
                    }
                    else
                    {
                        Debug.LogError("OnGetProductList showInfo is null");
                    }
                }
            }
        }
        else
        {
            Player.Ins.Session.StoreReady = false;
        }
    }

    /// <summary>
    /// Queries bound accounts first; that answer arrives later through OnQueryBindedAccountSuccess.
    /// The message is trimmed and split into at least seven fields:
    /// code|msg|userId|token|pUserId|platform|pToken. Fewer fields throw IndexOutOfRangeException,
    /// and a non-integer code throws FormatException.
    /// </summary>
    public void OnLoginSuccess(string jsonStr)
    {
        GHWSDK.pxVALMETOQueryBindedAccount();
        Debuger.Log("GHWSDK OnLoginSuccess " + jsonStr);

        string[] array = jsonStr.Trim().Split('|');
        this.m_LoginResult.code = Int32.Parse(array[0]);
        this.m_LoginResult.msg = array[1];
        this.m_LoginResult.userId = array[2];
        this.m_LoginResult.token = array[3];
        this.m_LoginResult.pUserId = array[4];
        this.m_LoginResult.platform = array[5];
        this.m_LoginResult.pToken = array[6];

        // Social info uses the SDK user id and the current local timestamp written as a string.
        Player.Ins.OpenInfo = new SocialData(this.m_LoginResult.userId, string.Empty, string.Empty, QsTimeUtil.LocalTimeStamp + string.Empty);
        this.m_LoginPlatform = this.GetLoginPlatformByName(this.m_LoginResult.platform);
        // A guest login reports success straight to the login callback. A platform login restarts
        // the login flow with m_LoginPlatform already changed, so a later VALMETOChannel.Login
        // reports success without a new anonymous login.
        if (this.m_LoginPlatform == Platform.GUEST)
        {
            this.loginResult(0, "Login Success");
        }
        else
        {
            PageManager.ReLogin();
        }
    }

    /// <summary>
    /// Expects three fields: the second is the message and the third is the platform name. With any
    /// other count both stay empty, the platform becomes Unknown, and the tips branch runs. For
    /// example, "x|timeout|GUEST" calls loginResult(1, "timeout"). m_LoginPlatform is left
    /// unchanged.
    /// </summary>
    public void OnLoginFailed(string jsonStr)
    {
        Debuger.Log("GHWSDK OnLoginFailed " + jsonStr);
        string[] array = jsonStr.Split('|');
        string empty = string.Empty;
        string empty2 = string.Empty;
        if (array.Length == 3)
        {
            empty = array[1];
            empty2 = array[2];
        }
        Platform loginPlatformByName = this.GetLoginPlatformByName(empty2);
        string text = empty;
        if (loginPlatformByName == Platform.GUEST)
        {
            this.loginResult(1, text);
        }
        else
        {
            if (ChangeAccountPage.Ins && ChangeAccountPage.Ins.PageManager)
            {
                ChangeAccountPage.Ins.PageManager.HideWaitingBlock();
            }
            // The enum name is inserted into the text, e.g. "Login FACEBOOK Failed".
            TipsBox.Show("Login " + loginPlatformByName + " Failed");
        }
    }

    /// <summary>
    /// Only hides the account page's waiting block shown by LoginWithOtherSDK; no result callback
    /// is made.
    /// </summary>
    public void OnLoginCancel(string msg)
    {
        if (null != ChangeAccountPage.Ins && null != ChangeAccountPage.Ins.PageManager)
        {
            ChangeAccountPage.Ins.PageManager.HideWaitingBlock();
        }
    }

    /// <summary>
    /// Shows the pause window when a UI exists, then returns to the login flow whatever msg holds.
    /// </summary>
    public void OnLogOff(string msg)
    {
        Debuger.Log("GHWSDK OnLogOff " + msg);
        if (UIInterface.Instance != null)
        {
            UIInterface.Instance.ShowPauseWindow();
        }
        PageManager.ReLogin();
    }

    public void OnCloseLoginView(string msg)
    {
        Debuger.Log("GHWSDK OnCloseLoginView " + msg);
    }

    public void OnCloseRegisterView(string msg)
    {
        Debuger.Log("GHWSDK OnCloseRegisterView " + msg);
    }

    public void OnVerifyingUpdate(string msg)
    {
        Debuger.Log("GHWSDK OnVerifyingUpdate " + msg);
    }

    /// <summary>
    /// msg must parse as an integer. 1 means success; any other value reports failure as ret 1 with
    /// zero diamonds. On success the callback credits TarCnt, and the tracker records the product
    /// with an arpu value taken from the pending field: ProtoID 101001 gives 0, and any other id
    /// gives ProtoID - 1 (101005 gives 101004).
    /// </summary>
    public void OnPayResult(string msg)
    {
        Debuger.Log("GHWSDK OnPayResult " + msg);
        int value = Int32.Parse(msg);
        if (value == 1)
        {
            this.payResult(0, this.payTradeDdata.TarCnt, "Pay Success");
            BattleField pendingField = BattleUtilities.GetPendingField(100001);
            int arpu = ((pendingField.ProtoID == 101001) ? 0 : (pendingField.ProtoID - 1));
            ChannelSDKManage.Tracker.TrackFinishedPayment(this.payTradeDdata.AppStoreProductID, this.payTradeDdata.TarCnt, (float)this.payTradeDdata.SrcCnt, arpu);
            int num = 0;
            int tarAmount = 0;
            // The first-purchase amount applies when TarFirstCnt is not -1 and no purchase has
            // been counted yet. For example, with TarFirstCnt 200 and TarCnt 100, the first
            // purchase tracks 200 and later ones track 100. num only feeds the diamond tracking;
            // the callback above already used TarCnt.
            if (this.payTradeDdata.TarFirstCnt != -1 && this.payTradeDdata.TotalExeNum == 0)
            {
                num = this.payTradeDdata.TarFirstCnt;
            }
            else
            {
                num = this.payTradeDdata.TarCnt;
            }
            // The counters are raised after num is chosen, so the first-purchase test sees the
            // count from before this purchase. Dirty makes the store page refresh.
            this.payTradeDdata.DailyExeNum++;
            this.payTradeDdata.TotalExeNum++;
            StorePage.Ins.Dirty = true;
            tarAmount = Player.Ins.Asset.Diamond.Number + num;
            ChannelSDKManage.Tracker.TrackDiamondUpdate("Recharge in the shop", "1", num, tarAmount);
        }
        else
        {
            this.payResult(1, 0, "Pay Failure");
        }
    }

    /// <summary>
    /// Unlike GetLoginPlatformByName, GUEST is not recognised here: it and any other unknown name
    /// give Unknown with an error log. The FACEBOOK start value is overwritten in every branch.
    /// </summary>
    public Platform getPlatform(string plat)
    {
        Platform result = Platform.FACEBOOK;
        switch (plat)
        {
            case "FACEBOOK":
                result = Platform.FACEBOOK;
                break;
            case "APPLE":
                result = Platform.APPLE;
                break;
            case "GOOGLE":
                result = Platform.GOOGLE;
                break;
            default:
                result = Platform.Unknown;
                Debuger.LogError("Unknown platform type:" + plat);
                break;
        }
        return result;
    }

    /// <summary>
    /// An empty msg returns and leaves the current bindings in place. Otherwise BindingData is
    /// reset and each '|' entry of the form "PLATFORM,account" is added, so "FACEBOOK,12|GOOGLE,34"
    /// gives two bindings. Empty entries are skipped. Entries without exactly two comma fields are
    /// only logged, and since the reset has already happened, they are simply absent.
    /// </summary>
    public void OnQueryBindedAccountSuccess(string msg)
    {
        Debuger.Log("OnQueryBindedAccountSuccess " + msg);
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }
        string[] array = msg.Trim().Split('|');

        BindingData.Ins.Reset();
        string[] array2 = array;

        for (int i = 0; i < array2.Length; i++)
        {
            string text = array2[i];
            if (!string.IsNullOrEmpty(text))
            {
                string[] array3 = text.Split(',');
                if (array3.Length == 2)
                {
                    string plat = array3[0];
                    string pAccount = array3[1];
                    Platform platform = this.getPlatform(plat);
                    BindingData.Ins.AddBindingAccount(platform, pAccount);
                }
                else
                {
                    Debuger.LogError("OnQueryBindedAccountSuccess Parse Data Wrong msg:" + msg);
                }
            }
        }
    }

    public void OnQueryBindedAccountFailed(string msg)
    {
        Debuger.Log("OnQueryBindedAccountFailed " + msg);
    }

    /// <summary>
    /// Needs exactly four fields, with the platform in the second. The account id stored is the
    /// pUserId of the last login, not a value from the message. With any other count no callback is
    /// made.
    /// </summary>
    public void OnBindingSuccess(string msg)
    {
        Debuger.Log("OnBindingSuccess " + msg);
        string[] array = ( msg == null ) ? new string[0] : msg.Split('|');
        if (array.Length == 4)
        {
            string plat = array[1];
            this.bindingResult(0, this.getPlatform(plat), this.m_LoginResult.pUserId, "Binding Success!");
        }
    }

    public void OnBindingFailed(string msg)
    {
        Debuger.Log("OnBindingFailed " + msg);
        // Failure uses code -1 and cancel uses -2, both with a fixed Platform.FACEBOOK and no
        // account. ChannelSDKManage.BindingResult logs -1 but not -2.
        this.bindingResult(-1, Platform.FACEBOOK, string.Empty, "Binding Failed.");
    }

    public void OnBindingCancel(string msg)
    {
        Debuger.Log("OnBindingCancel " + msg);
        this.bindingResult(-2, Platform.FACEBOOK, string.Empty, "Binding Cancel.");
    }

    /// <summary>
    /// Needs exactly two fields, with the platform in the first; code 1 makes ChannelSDKManage
    /// remove that binding.
    /// </summary>
    public void OnUnbindingSuccess(string msg)
    {
        Debuger.Log("OnUnbindingSuccess " + msg);
        string[] array = ( msg == null ) ? new string[0] : msg.Split('|');
        if (array.Length == 2)
        {
            string plat = array[0];
            this.bindingResult(1, this.getPlatform(plat), string.Empty, "Unbinding Success!");
        }
    }

    public void OnUnbindingFailed(string msg)
    {
        Debuger.Log("OnUnbindingFailed " + msg);
        this.bindingResult(-1, Platform.FACEBOOK, string.Empty, "Unbinding Failed.");
    }

    /// <summary>
    /// msg must parse as an integer count, which is passed on only while a task page exists.
    /// </summary>
    public void OnInviteFriendSuccess(string msg)
    {
        Debuger.Log("OnInviteFriendSuccess " + msg);
        int num = Int32.Parse(msg);
        if (TaskPage.Ins)
        {
            TaskPage.Ins.DoUpdateInviteFriendCnt(num);
        }
    }

    public void OnSendSignInGiftSuccess(string showInfo)
    {
        TipsBox.Show(showInfo);
    }

    public void OnSendSignInGiftFailed(string showInfo)
    {
        TipsBox.Show(showInfo);
    }

    /// <summary>
    /// Clears the SDK's gift record list, then reads '|' entries of the form
    /// "recordId;name;time;id,num;...". Entries with fewer than four ';' fields are skipped;
    /// otherwise the record id is stored. Each "id,num" pair sets a one-item reward list on the
    /// entry and adds the entry to the list. For example, "r1;name;t;5,10" gives a reward with
    /// itemID 5 and itemNum 10. All entries are then passed to the mail query.
    /// </summary>
    public void OnGetFriendsGifts(string message)
    {
        if (0 < message.Length)
        {
            GHWSDK.ClearGiftsRecordList();
            List<ReqMailPack.FBrewardItem> list = new List<ReqMailPack.FBrewardItem>();

            string[] giftArray = message.Trim().Split('|');
            for (int i = 0; i < giftArray.Length; i++)
            {
                string[] detaiGiftArray = giftArray[i].Split(';');
                ReqMailPack.FBrewardItem fBrewardItem = new ReqMailPack.FBrewardItem();
                if (3 < detaiGiftArray.Length)
                {
                    GHWSDK.AddGiftRecordId(detaiGiftArray[0]);
                    fBrewardItem.FBName = detaiGiftArray[1];
                    fBrewardItem.strtime = detaiGiftArray[2];
                    for (int j = 3; j < detaiGiftArray.Length; j++)
                    {
                        string[] itemStr = detaiGiftArray[j].Trim().Split(',');
                        if (itemStr.Length == 2)
                        {
                            fBrewardItem.rewardlist = new ReqMailPack.BaseItem[1];
                            fBrewardItem.rewardlist[0].itemID = Convert.ToInt32(itemStr[0]);
                            fBrewardItem.rewardlist[0].itemNum = Convert.ToInt32(itemStr[1]);
                            list.Add(fBrewardItem);
                        }
                    }
                }
            }

            MailData.QueryFriendsGifts queryFriendsGiftsOperation = new MailData.QueryFriendsGifts(list.ToArray());
            queryFriendsGiftsOperation.Execute();
        }
        else
        {
            Debuger.LogError("OnGetFriendsGifts giftsList is empty !");
        }
    }

    /// <summary>
    /// The decimal string is converted to a long and passed on only if a callback is registered;
    /// otherwise the message is ignored.
    /// </summary>
    public void OnDevAvailableSize(string sSize)
    {
        if (this.getAvailableSizeResult != null)
        {
            long size = Convert.ToInt64(sSize);
            this.getAvailableSizeResult.Invoke(size);
        }
    }
}
