/*
 * Defines the login platform ids, the result callbacks a channel SDK reports through, and the
 * ChannelInterface contract covering login, payment, account binding, friends and gifts, sharing
 * and device storage queries.
 */
using UnityEngine;

/// <summary>
/// Explicit values keep each id fixed even if members are reordered.
/// </summary>
public enum Platform : int
{
    Unknown = 0,    //未知
	FACEBOOK = 1,     //FACEBOOK
	APPLE = 2,      //苹果
	GOOGLE = 3,         //谷歌
    GUEST = 4,        //Guest  
}

/// <summary>
/// Login Result Delegate
/// </summary>
public delegate void LoginResultDelegate(int ret, string msg);
public delegate void PayResultDelegate(int ret, int tarCount, string msg);

public delegate void BindingResultDelegate(int ret, Platform platform, string pUserId, string msg);

public delegate void GetAvailableSizeResultDelegate(long availableSize);

public interface ChannelInterface
{
    void InitSDK(GameObject go);
    /// <summary>
    /// The login, pay and binding outcomes come back through the delegates passed here, not as
    /// return values of Login, Pay or BindingToPlatform.
    /// </summary>
    void SetCallbackFunc(LoginResultDelegate loginResult, PayResultDelegate payResult, BindingResultDelegate bindRst );
    /// <summary>
    /// The size reaches the caller through the delegate registered here, because
    /// GetDevAvailableSize returns nothing.
    /// </summary>
    void SetDevAvailableSizeCallback(GetAvailableSizeResultDelegate resultDelegate);
    void Login();
    bool IsAutoLogin();
	IxvaZo.IOperation GetLoginOperation();
    void Logout();
	void Pay ( IxvaZo.TradeData tradeData, string billNo, string billTitle, string playerID, string serverID );
    void CheckGuestLogin();
    void BindingToPlatform(Platform platform);
    void UnbindingToPlatform(Platform platform);
    void SetServerId(string serverId);
    void SetLevel(int level);
    void SetGameUserId(string gameUserId);
    void LoginWithOtherSDK( Platform platform );
    void GetProductList();
    void ShowEntryFlowIcon(bool isShow);
    void InviteFacebookFriends();
    void Share(Texture2D texture2d);
    void GetFriendsGifts();
    void SendSignInGift();
    void DelectFriendsGifts();
    void GetDevAvailableSize();


}
