/*
 * Channel that does nothing for most requests. It discards the callbacks passed to
 * SetCallbackFunc, so no login, pay or binding results are ever reported through it. Login state
 * comes only from GetLoginOperation, which returns a tourist login, and Logout goes straight back
 * to the login flow.
 */
using IxvaZo;
using UnityEngine;

public class DefaultChannel : ChannelInterface
{
    public void InitSDK(GameObject go)
    {
    }

    /// <summary>
    /// The delegates are ignored, so ChannelSDKManage's result handlers are never called by this
    /// channel.
    /// </summary>
    public void SetCallbackFunc(LoginResultDelegate loginRst, PayResultDelegate payRst, BindingResultDelegate bindRst)
    {
    }

    public void SetDevAvailableSizeCallback(GetAvailableSizeResultDelegate resultDelegate)
    {
    }

    public void Login()
    {
    }

    public bool IsAutoLogin()
    {
        return false;
    }

    /// <summary>
    /// A new tourist login operation is returned on every call, whatever happened before.
    /// </summary>
    public IOperation GetLoginOperation()
    {
        return new Player.LoginAsTourist();
    }

    public void Logout()
    {
        // Returns to the login flow at once instead of waiting for an SDK log-off message.
        PageManager.ReLogin();
    }

    public void Pay(TradeData tradeData, string billNo, string billTitle, string playerID, string serverID)
    {
    }

    public void CheckGuestLogin()
    {
    }

    public void BindingToPlatform(Platform platform)
    {
    }

    public void UnbindingToPlatform(Platform platform)
    {
    }

    public void SetServerId(string serverId)
    {
    }

    public void SetLevel(int level)
    {
    }

    public void SetGameUserId(string gameUserId)
    {
    }

    public void LoginWithOtherSDK(Platform platform)
    {
    }

    public void GetProductList()
    {
    }

    public void ShowEntryFlowIcon(bool isShow)
    {
    }

    public void InviteFacebookFriends()
    {
    }

    public void Share(Texture2D texture2d)
    {
    }

    public void GetFriendsGifts()
    {
    }

    public void SendSignInGift()
    {
    }

    public void DelectFriendsGifts()
    {
    }

    public void GetDevAvailableSize()
    {
    }
}
