/*
 * Lazily created singleton that stands in front of a channel implementation, which Init always
 * sets to a VALMETOChannel. Init builds a GameObject named "ChannelManage" that survives scene
 * loads, gives it to the channel, and registers LoginResult, PayResult and BindingResult as the
 * channel's result callbacks. Each public request method first checks the channel through
 * CheckChannelObj. It forwards the call when the channel is set; otherwise it logs and does
 * nothing, or returns false or null. Results come back later through the three callback methods,
 * which update page and data singletons. A static VALMETOTracker is shared by all callers and
 * records payment events.
 */
using IxvaZo;
using UnityEngine;

public class ChannelSDKManage
{
    /// <summary>
    /// Created on first access to Instance, which also runs Init, so callers never see an
    /// uninitialised instance from that property.
    /// </summary>
    private static ChannelSDKManage instance = null;

    /// <summary>
    /// Set when the type is loaded; Tracker rebuilds it if it has become null, but Pay uses the
    /// field directly.
    /// </summary>
    private static VALMETOTracker valmetoTracker = new VALMETOTracker();

    /// <summary>
    /// Assigned only in Init; until then every request method logs through CheckChannelObj and does
    /// nothing.
    /// </summary>
    private ChannelInterface channel;

    public static ChannelSDKManage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ChannelSDKManage();
                instance.Init();
            }

            return instance;
        }
    }

    public static VALMETOTracker Tracker
    {
        get
        {
            if (valmetoTracker == null)
            {
                valmetoTracker = new VALMETOTracker();
            }
            return ChannelSDKManage.valmetoTracker;
        }
    }

    private ChannelSDKManage()
    {
    }

    /// <summary>
    /// Static guard, so repeated calls to the public Init do not create a second GameObject or
    /// channel.
    /// </summary>
    private static bool m_Inited = false;

    public void Init()
    {
        if (m_Inited)
            return;

        channel = new VALMETOChannel();

        // Components added to this object, the exception catcher and whatever the channel attaches
        // in InitSDK, keep running across scene loads because of DontDestroyOnLoad.
        GameObject go = new GameObject();
        GameObject.DontDestroyOnLoad(go);
        go.name = "ChannelManage";
        go.AddComponent<QsExceptionCatch>();

        // InitSDK must come before SetCallbackFunc: VALMETOChannel stores the callbacks on the
        // component that InitSDK adds, so reversing the order would use a null component.
        channel.InitSDK(go);

        channel.SetCallbackFunc(LoginResult, PayResult, BindingResult);

        m_Inited = true;
    }

    /// <summary>
    /// Returns false and logs the given tag when the channel is null; the tag names the caller in
    /// the log.
    /// </summary>
    private bool CheckChannelObj(string log = "")
    {
        if (channel == null)
        {
            Debuger.Log("Channel is null..." + log);
            return false;
        }
        return true;
    }

    public void SetDevAvailableSizeCallback(GetAvailableSizeResultDelegate resultDelegate)
    {
        if (this.CheckChannelObj("SetDevAvailableSizeCallback"))
        {
            this.channel.SetDevAvailableSizeCallback(resultDelegate);
        }
    }

    /// <summary>
    /// ret 0 continues the lobby login after the SDK login; any other value goes to the lobby's
    /// failure handling with the SDK message and a fixed text.
    /// </summary>
    public void LoginResult(int ret, string msg)
    {
        if (ret == 0)
        {
            AccountLobbyPage.Ins.doLoginAfterSDKLoginSuc();
        }
        else
        {
            string showinfo = "login failed ";
            AccountLobbyPage.Ins.handleLoginFail(msg, showinfo, showinfo);
        }
    }

    /// <summary>
    /// The store's waiting block is hidden on every result. On ret 0, tarCount diamonds are added;
    /// VALMETOChannel's callback passes the trade's TarCnt here.
    /// </summary>
    public void PayResult(int ret, int tarCount, string msg)
    {
        StorePage.Ins.PageManager.HideWaitingBlock();
        if (ret == 0)
        {
            QueryDiamondUpdater.Ins.AddRechargeDiamond(tarCount);
        }
        else
        {
            Debuger.Log(msg);
        }
    }

    /// <summary>
    /// Result codes: 0 records a new binding and reports one more binding to Statistics, 1 removes
    /// the binding, -2 (cancel) is not logged, and any other code is logged. In every case msg is
    /// shown in a tips box and the binding page's waiting block is hidden.
    /// </summary>
    public void BindingResult(int ret, Platform platform, string pUserId, string msg)
    {
        if (ret == 0)
        {
            BindingData.Ins.AddBindingAccount(platform, pUserId);
            BindingAccountPage.Ins.Dirty = true;
            Statistics.UpdateBindingCnt updateBindingCntOperation = new Statistics.UpdateBindingCnt(1);
            updateBindingCntOperation.Execute();
        }
        else if (ret == 1)
        {
            BindingData.Ins.RemoveBindingAccount(platform);
            BindingAccountPage.Ins.Dirty = true;
        }
        else if (ret != -2)
        {
            Debuger.Log(msg);
        }
        TipsBox.Show(msg);
        BindingAccountPage.Ins.PageManager.HideWaitingBlock();
    }

    public void Login()
    {
        if (this.CheckChannelObj("Login"))
        {
            this.channel.Login();
        }
    }

    /// <summary>
    /// Returns false when there is no channel.
    /// </summary>
    public bool IsAutoLogin()
    {
        if (this.CheckChannelObj("IsAutoLogin"))
        {
            return this.channel.IsAutoLogin();
        }
        return false;
    }

    /// <summary>
    /// Returns null when there is no channel, so callers must handle a missing operation.
    /// </summary>
    public IxvaZo.IOperation GetLoginOperation()
    {
        if (this.CheckChannelObj("GetLoginOperation"))
        {
            return this.channel.GetLoginOperation();
        }
        return null;
    }

    public void Logout()
    {
        if (this.CheckChannelObj("Logout"))
        {
            this.channel.Logout();
        }
    }

    /// <summary>
    /// The tracker records the start of a payment only after the request has been handed to the
    /// channel, and only when a channel exists.
    /// </summary>
    public void Pay(TradeData tradeData, string billNo, string billTitle, string playerID, string serverID)
    {
        if (this.CheckChannelObj("Pay"))
        {
            this.channel.Pay(tradeData, billNo, billTitle, playerID, serverID);
            valmetoTracker.TrackStartPayment();
        }
    }

    public void CheckGuestLogin()
    {
        if (this.CheckChannelObj("CheckGuestLogin"))
        {
            this.channel.CheckGuestLogin();
        }
    }

    public void BindingToPlatform(Platform platform)
    {
        if (this.CheckChannelObj("BindingToPlatform"))
        {
            this.channel.BindingToPlatform(platform);
        }
    }

    public void UnbindingToPlatform(Platform platform)
    {
        if (this.CheckChannelObj("UnbindingToPlatform"))
        {
            this.channel.UnbindingToPlatform(platform);
        }
    }

    public void SetServerId(string serverId)
    {
        if (this.CheckChannelObj("SetServerId"))
        {
            this.channel.SetServerId(serverId);
        }
    }

    public void SetLevel(int level)
    {
        if (this.CheckChannelObj("SetLevel"))
        {
            this.channel.SetLevel(level);
        }
    }

    public void SetGameUserId(string gameUserId)
    {
        if (this.CheckChannelObj("SetGameUserId"))
        {
            this.channel.SetGameUserId(gameUserId);
        }
    }

    public void LoginWithOtherSDK(Platform platform)
    {
        if (this.CheckChannelObj("LoginWithOtherSDK"))
        {
            this.channel.LoginWithOtherSDK(platform);
        }
    }

    public void GetProductList()
    {
        if (this.CheckChannelObj("GetProductList"))
        {
            this.channel.GetProductList();
        }
    }

    public void ShowEntryFlowIcon(bool isShow)
    {
        if (this.CheckChannelObj("ShowEntryFlowIcon"))
        {
            this.channel.ShowEntryFlowIcon(isShow);
        }
    }

    public void InviteFacebookFriends()
    {
        if (this.CheckChannelObj("InviteFacebookFriends"))
        {
            this.channel.InviteFacebookFriends();
        }
    }

    public void Share(Texture2D texture2d)
    {
        if (this.CheckChannelObj("Share"))
        {
            this.channel.Share(texture2d);
        }
    }

    public void GetFriendsGifts()
    {
        if (this.CheckChannelObj("GetFriendsGifts"))
        {
            this.channel.GetFriendsGifts();
        }
    }

    public void SendSignInGift()
    {
        if (this.CheckChannelObj("SendSignInGift"))
        {
            this.channel.SendSignInGift();
        }
    }

    public void DelectFriendsGifts()
    {
        if (this.CheckChannelObj("DelectFriendsGifts"))
        {
            this.channel.DelectFriendsGifts();
        }
    }

    /// <summary>
    /// The size arrives later through the delegate registered with SetDevAvailableSizeCallback.
    /// </summary>
    public void GetDevAvailableSize()
    {
        if (this.CheckChannelObj("GetDevAvailableSize"))
        {
            this.channel.GetDevAvailableSize();
        }
    }
}
