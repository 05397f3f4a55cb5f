// Stand-in for the GHW/VALMETO channel SDK's native bridge (GHWSDK), written from the game's calls and
// from the callback object it answers (GHWSDKCallback on the "ChannelManage" object, by message name
// with a '|'-separated text, as the native side sends it). Nothing leaves the machine:
// - anonymous sign-in succeeds with a guest user id made once and kept in PlayerPrefs;
// - Facebook/Google/Apple sign-in, binding and gifts answer failed (not available here);
// - every purchase answers unpaid, unless a test has called TestSetNextPaymentPaid() first;
// - sharing is not available; the other calls are only recorded.
// Answers arrive asynchronously, on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GHWSDK
{
    const string CallbackObject = "ChannelManage";
    const string GuestIdKey = "GHWSDK.GuestUserId";

    /// <summary>Every call made to the SDK, in order.</summary>
    public static readonly List<string> Calls = new List<string>();

    static bool nextPaymentPaid;

    /// <summary>Test hook: the next purchase answers paid (once).</summary>
    public static void TestSetNextPaymentPaid()
    {
        nextPaymentPaid = true;
    }

    internal static void Record(string call)
    {
        lock (Calls) Calls.Add(call);
    }

    static void Answer(string method, string message)
    {
        GHWSDKSender.Queue(CallbackObject, method, message);
    }

    public static void pxVALMETOLoginWithAnonymous()
    {
        Record("LoginWithAnonymous");
        string userId = PlayerPrefs.GetString(GuestIdKey, string.Empty);
        if (userId.Length == 0)
        {
            userId = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(GuestIdKey, userId);
            PlayerPrefs.Save();
        }
        string token = Guid.NewGuid().ToString("N");
        // code|msg|userId|token|pUserId|platform|pToken
        Answer("OnLoginSuccess", "0|Login Success|" + userId + "|" + token + "|" + userId + "|GUEST|");
    }

    public static void pxVALMETOLoginWithFacebook()
    {
        Record("LoginWithFacebook");
        Answer("OnLoginFailed", "1|Facebook login not available|FACEBOOK");
    }

    public static void pxVALMETOLoginWithGoogle()
    {
        Record("LoginWithGoogle");
        Answer("OnLoginFailed", "1|Google login not available|GOOGLE");
    }

    public static void pxVALMETOLoginWithApple()
    {
        Record("LoginWithApple");
        Answer("OnLoginFailed", "1|Apple login not available|APPLE");
    }

    public static void pxVALMETOLogout()
    {
        Record("Logout");
        Answer("OnLogOff", string.Empty);
    }

    public static void pxVALMETOQueryBindedAccount()
    {
        Record("QueryBindedAccount");
        // A guest has no bound platform accounts.
        Answer("OnQueryBindedAccountSuccess", string.Empty);
    }

    public static void pxVALMETOBindingToPlatform(int platform)
    {
        Record("BindingToPlatform(" + platform + ")");
        Answer("OnBindingFailed", "not available");
    }

    public static void pxVALMETOUnbindingToPlatform(int platform)
    {
        Record("UnbindingToPlatform(" + platform + ")");
        Answer("OnUnbindingFailed", "not available");
    }

    public static void pxVALMETOGetProductList()
    {
        Record("GetProductList");
        Answer("OnGetProductList", "0|");
    }

    /// <summary>Answers "1" (paid) only after TestSetNextPaymentPaid, else "0" (unpaid).</summary>
    public static void pxVALMETOSinglePurchase(string productId, string serverId, string billId)
    {
        Record("SinglePurchase(" + productId + "," + serverId + "," + billId + ")");
        string result = nextPaymentPaid ? "1" : "0";
        nextPaymentPaid = false;
        Answer("OnPayResult", result);
    }

    public static void pxVALMETOSetServerId(string serverId)
    {
        Record("SetServerId(" + serverId + ")");
    }

    public static void pxVALMETOSetGameUserId(string gameUserId)
    {
        Record("SetGameUserId(" + gameUserId + ")");
    }

    public static void pxVALMETOSetLevel(int level)
    {
        Record("SetLevel(" + level + ")");
    }

    public static void pxVALMETOShowEntryFlowIcon(bool show)
    {
        Record("ShowEntryFlowIcon(" + show + ")");
    }

    public static void pxVALMETOShare(byte[] data, uint size)
    {
        Record("Share(" + size + ")");
        Debug.Log("GHWSDK: sharing is not available");
    }

    public static void pxVALMETOInviteFacebookFriends()
    {
        Record("InviteFacebookFriends");
    }

    public static void pxVALMETOGetFriendsGifts()
    {
        Record("GetFriendsGifts");
    }

    public static void pxVALMETOSendSignInGift(string title, string user)
    {
        Record("SendSignInGift(" + title + "," + user + ")");
        Answer("OnSendSignInGiftFailed", "Gifts are not available");
    }

    public static void pxVALMETODelectFriendsGiftRecord()
    {
        Record("DelectFriendsGiftRecord");
    }

    public static void AddGiftRecordId(string id)
    {
        Record("AddGiftRecordId(" + id + ")");
    }

    public static void ClearGiftsRecordList()
    {
        Record("ClearGiftsRecordList");
    }

    /// <summary>Answers the free bytes on the drive that holds the game's data folder.</summary>
    public static void pxVALMETOGetDevAvailableSize()
    {
        Record("GetDevAvailableSize");
        string root = Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath));
        Answer("OnDevAvailableSize", new DriveInfo(root).AvailableFreeSpace.ToString());
    }
}

/// <summary>Delivers the SDK's answers by SendMessage to the named object, one frame after they were made.</summary>
public class GHWSDKSender : MonoBehaviour
{
    class Message
    {
        public int frame;
        public string target;
        public string method;
        public string text;
    }

    static GHWSDKSender instance;
    static readonly List<Message> queue = new List<Message>();

    internal static void Queue(string target, string method, string text)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("GHWSDK");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<GHWSDKSender>();
        }
        Message m = new Message();
        m.frame = Time.frameCount;
        m.target = target;
        m.method = method;
        m.text = text;
        queue.Add(m);
    }

    void Update()
    {
        for (int i = 0; i < queue.Count; i++)
        {
            Message m = queue[i];
            if (m.frame >= Time.frameCount) continue;
            queue.RemoveAt(i--);
            GameObject go = GameObject.Find(m.target);
            if (go != null) go.SendMessage(m.method, m.text);
            else Debug.LogError("GHWSDK: no object named " + m.target);
        }
    }
}

/// <summary>The SDK's event tracker; calls are only recorded (in GHWSDK.Calls).</summary>
public class VALMETOTracker
{
    public enum UserInfoType
    {
        Name,
        UserVipLevel,
        UserKnightType,
    }

    public void TrackLogin(int level)
    {
        GHWSDK.Record("TrackLogin(" + level + ")");
    }

    public void TrackUserImport()
    {
        GHWSDK.Record("TrackUserImport");
    }

    public void TrackCreateUser(string roleName, long createTime, int diamond, int level)
    {
        GHWSDK.Record("TrackCreateUser(" + roleName + "," + createTime + "," + diamond + "," + level + ")");
    }

    public void TrackStartPayment()
    {
        GHWSDK.Record("TrackStartPayment");
    }

    public void TrackFinishedPayment(string productId, int count, float price, int arpu)
    {
        GHWSDK.Record("TrackFinishedPayment(" + productId + "," + count + "," + price + "," + arpu + ")");
    }

    public void TrackDiamondUpdate(string approach, string kind, int change, int total)
    {
        GHWSDK.Record("TrackDiamondUpdate(" + approach + "," + kind + "," + change + "," + total + ")");
    }

    public void TrackFirstClearLevel(int fieldId, int score, int ability)
    {
        GHWSDK.Record("TrackFirstClearLevel(" + fieldId + "," + score + "," + ability + ")");
    }

    public void TrackTaskUpdate(string taskId, string name, string kind, int state)
    {
        GHWSDK.Record("TrackTaskUpdate(" + taskId + "," + name + "," + kind + "," + state + ")");
    }

    public void TrackTutorialCompleted(string name)
    {
        GHWSDK.Record("TrackTutorialCompleted(" + name + ")");
    }

    /// <summary>Takes either enum name the game uses (VALMETOTracker.UserInfoType or GHWTracker.UserInfoType).</summary>
    public void TrackUserInfoUpdate(Enum type, string value)
    {
        GHWSDK.Record("TrackUserInfoUpdate(" + type + "," + value + ")");
    }
}

namespace GHWTracker
{
    /// <summary>The tracker's user-info kinds under the SDK's other name.</summary>
    public enum UserInfoType
    {
        Name,
        UserVipLevel,
        UserKnightType,
    }
}
