/*
 * Lets the player log in with a Facebook or Google account in place of the current one. Each
 * button stores the chosen platform in m_ToBeChangePlatform. If BindingData reports the current
 * data as bound, DoChangeAccount runs at once. Otherwise a yes/no warning is shown, and only Yes
 * calls DoChangeAccount, which reads the stored platform.
 */
using UnityEngine;

public class ChangeAccountPage : BasePage
{
    public static ChangeAccountPage Ins;

    public UILabel m_GCBtnLabel;
    public UILabel m_TipsLabel;
    public string Tip = "If you have a Facebook Account or a {0} Account with game data attached, you can log in from these accounts to continue the game.";
    public string ConfirmChangeAccountTip = "The current game data isn't bound to Facebook or Google. If you change accounts your data will be lost. Are you sure you want to change accounts?";


    /// <summary>
    /// Holds the choice between the click and the confirmation callback, because the EventDelegate
    /// passes no argument.
    /// </summary>
    private Platform m_ToBeChangePlatform;

    public override void Awake()
    {
        base.Awake();
        Ins = this;

        //Google
        string game = string.Empty;
        // Set only once, in Awake; the label text and the Google name in the tip are fixed.
        m_GCBtnLabel.text = "Google Account";
        game = "Google";
        //Tip
        m_TipsLabel.text = string.Format(Tip, game);
    }


    public void OnChangeToFacebook()
    {
        Debug.Log("Click ChangeToFacebook");
        m_ToBeChangePlatform = Platform.FACEBOOK;
        if (IxvaZo.BindingData.Ins.IsBinded)
        {
            DoChangeAccount();
        }else{
            ConfirmChangeAccount();
        }
    }

    public void OnChangeToGameCenter()
    {
        Debug.Log("Click ChangeToGameCenter");
        // Selects Google.
        m_ToBeChangePlatform = Platform.GOOGLE;
        if (IxvaZo.BindingData.Ins.IsBinded)
        {
            DoChangeAccount();
        }else{
            ConfirmChangeAccount();
        }
    }

    /// <summary>
    /// No runs nothing, so the current account stays.
    /// </summary>
    public void ConfirmChangeAccount()
    {
        MessageboxManage.Instance.ShowYesNo(ConfirmChangeAccountTip,
                                    "Yes",
                                    "No",
                                    new EventDelegate(DoChangeAccount),
                                    MessageBox.TitleMode.Warning);
    }

    public void DoChangeAccount()
    {
        // Guards against a call before any button has stored a known platform.
        if (m_ToBeChangePlatform != Platform.Unknown)
        {
            ChannelSDKManage.Instance.LoginWithOtherSDK(m_ToBeChangePlatform);
        }else{
            Debug.LogError("DoChangeAccount Error :  Unknow Platform");
        }
    }
}
