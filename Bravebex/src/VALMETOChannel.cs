/*
 * Channel that forwards requests to static GHWSDK calls and gets results back through the
 * GHWSDKCallback component it adds in InitSDK. InitSDK must run first, because every other use of
 * callbackScript reads or writes that component. Login picks an anonymous SDK login or immediate
 * success from the component's m_LoginPlatform. Pay stores the trade on the component so
 * OnPayResult can credit it. Server ids are reduced to the part after '_' before they reach the
 * SDK.
 */
using IxvaZo;

internal class VALMETOChannel : ChannelInterface
{
    private GHWSDKCallback callbackScript;

    public void InitSDK(UnityEngine.GameObject go)
    {
        callbackScript = go.AddComponent<GHWSDKCallback>();
    }

    public void SetCallbackFunc(LoginResultDelegate loginRst, PayResultDelegate payRst, BindingResultDelegate bindRst)
    {
        callbackScript.loginResult = loginRst;
        callbackScript.payResult = payRst;
        callbackScript.bindingResult = bindRst;
    }

    public void SetDevAvailableSizeCallback(GetAvailableSizeResultDelegate resultDelegate)
    {
        callbackScript.getAvailableSizeResult = resultDelegate;
    }

    public void Login()
    {
        // A non-GUEST platform is set only by a successful platform login in OnLoginSuccess, so
        // success is reported without contacting the SDK.
        if (callbackScript.m_LoginPlatform == Platform.GUEST)
        {
            GHWSDK.pxVALMETOLoginWithAnonymous();
        }
        else
        {
            callbackScript.loginResult(0, "Login Success");
        }
    }

    public bool IsAutoLogin()
    {
        return true;
    }

    public void Logout()
    {
        GHWSDK.pxVALMETOLogout();
    }

    public IOperation GetLoginOperation()
    {
        // Uses the token and userId stored by the last OnLoginSuccess, read through the static Ins
        // rather than callbackScript.
        Player.LoginAsGHW result = new Player.LoginAsGHW(GHWSDKCallback.Ins.m_LoginResult.token, GHWSDKCallback.Ins.m_LoginResult.userId);
        return result;
    }

    public void Pay(TradeData tradeData, string billNo, string billTitle, string playerID, string serverID)
    {
        // Stored before the purchase so OnPayResult credits this trade; the waiting block shown
        // here is hidden by ChannelSDKManage.PayResult.
        callbackScript.payTradeDdata = tradeData;
        string cpBillID = billNo;
        string cpOrderServerID = ServerID(serverID);
        StorePage.Ins.PageManager.ShowWaitingBlock();
        GHWSDK.pxVALMETOSinglePurchase(tradeData.AppStoreProductID, cpOrderServerID, cpBillID);
    }

    /// <summary>
    /// Returns the part after a single '_', so "s_12" gives "12"; a string with no '_' or with more
    /// than one, such as "a_b_c", gives "1".
    /// </summary>
    private string ServerID(string serverID)
    {
        string text = "1";
        string[] array = serverID.Split('_');
        if (array.Length == 2)
        {
            text = array[1];
        }

        return text;
    }

    public void BindingToPlatform(Platform platform)
    {
        BindingAccountPage.Ins.PageManager.ShowWaitingBlock();
        // The platform is passed to the SDK as its integer enum value; the waiting block is hidden
        // when BindingResult runs.
        GHWSDK.pxVALMETOBindingToPlatform((int)platform);
    }

    public void UnbindingToPlatform(Platform platform)
    {
        BindingAccountPage.Ins.PageManager.ShowWaitingBlock();
        GHWSDK.pxVALMETOUnbindingToPlatform((int)platform);
    }

    public void SetServerId(string serverId)
    {
        string cpOrderServerID = ServerID(serverId);
        GHWSDK.pxVALMETOSetServerId(cpOrderServerID);
    }

    public void SetLevel(int level)
    {
        GHWSDK.pxVALMETOSetLevel(level);
    }

    public void SetGameUserId(string gameUserId)
    {
        GHWSDK.pxVALMETOSetGameUserId(gameUserId);
    }

    public void LoginWithOtherSDK(Platform platform)
    {
        ChangeAccountPage.Ins.PageManager.ShowWaitingBlock();
        // Only these three platforms start an SDK login.
        switch (platform)
        {
            case Platform.FACEBOOK:
                GHWSDK.pxVALMETOLoginWithFacebook();
                break;

            case Platform.APPLE:
                GHWSDK.pxVALMETOLoginWithApple();
                break;

            case Platform.GOOGLE:
                GHWSDK.pxVALMETOLoginWithGoogle();
                break;
        }
    }

    public void GetProductList()
    {
        GHWSDK.pxVALMETOGetProductList();
    }

    public void ShowEntryFlowIcon(bool isShow)
    {
        GHWSDK.pxVALMETOShowEntryFlowIcon(isShow);
    }

    public void InviteFacebookFriends()
    {
        GHWSDK.pxVALMETOInviteFacebookFriends();
    }

    public void Share(UnityEngine.Texture2D texture2d)
    {
        // The texture is encoded as PNG and passed with its byte length.
        byte[] data = texture2d.EncodeToPNG();
        uint size = (uint)data.Length;
        GHWSDK.pxVALMETOShare(data, size);
    }

    public void CheckGuestLogin()
    {
    }

    public void GetFriendsGifts()
    {
        GHWSDK.pxVALMETOGetFriendsGifts();
    }

    public void SendSignInGift()
    {
        // Sends a fixed text and an empty user string.
        string guest = "Sign In Gift";
        string user = string.Empty;
        GHWSDK.pxVALMETOSendSignInGift(guest, user);
    }

    public void DelectFriendsGifts()
    {
        GHWSDK.pxVALMETODelectFriendsGiftRecord();
    }

    public void GetDevAvailableSize()
    {
        GHWSDK.pxVALMETOGetDevAvailableSize();
    }
}
