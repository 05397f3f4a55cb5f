/*
 * Shows a bind or unbind button for Facebook and for Google, choosing each label and sprite from
 * the flags in BindingData, and fills the tip text. Refresh runs when the page is entered, and
 * again on the next OnUpdate whenever m_Dirty is set. Each button press calls ChannelSDKManage to
 * bind if the flag is false and to unbind if it is true.
 */
using UnityEngine;
using IxvaZo;

public class BindingAccountPage : BasePage
{
    public static BindingAccountPage Ins;

    public string BindWithFacebook = "Bind with Facebook";
    public string UnbindFacebook = "Unbind with Facebook";
    public string BindWithGameCenter = "Bind with Game Center";
    public string UnbindGameCenter = "Unbind with Game Center";
    public string BindWithGoogle = "Bind with Google";
    public string UnbindGoogle = "Unbind with Google";
    public string Tip = "You can play safely and from different devices by binding your account with Facebook or {0}.";

    public override void Awake()
    {
        base.Awake();
        Ins = this;
        // Set so that the first OnUpdate after Awake runs Refresh, even if OnEnter has not run
        // yet.
        m_Dirty = true;
    }

    public override void Refresh(PageEvent p)
    {
        base.Refresh(p);

        // Refreshes AccountManagePage as well on every call, so AccountManagePage.Ins must already
        // be assigned when this runs.
        AccountManagePage.Ins.Refresh(null);

        //Facebook
        if (BindingData.Ins.IsFacebookBinded)
        {
            m_FBBtnLabel.text = UnbindFacebook;
            m_FBBtnSprite.spriteName = unbindSpriteName;
        }
        else
        {
            m_FBBtnLabel.text = BindWithFacebook;
            m_FBBtnSprite.spriteName = bindSpriteName;
        }

        //Google
        string game = string.Empty;
        if (BindingData.Ins.IsGoogleBinded)
        {
            m_GCBtnLabel.text = UnbindGoogle;
            m_GCBtnSprite.spriteName = unbindSpriteName;
        }
        else
        {
            m_GCBtnLabel.text = BindWithGoogle;
            m_GCBtnSprite.spriteName = bindSpriteName;
        }
        // Always Google, whatever the binding state, so the tip reads "...binding your account
        // with Facebook or Google."
        game = "Google";
        //Tip
        m_TipsLabel.text = string.Format(Tip, game);
    }

    /// <summary>
    /// Lets other code request a redraw by setting m_Dirty; the refresh happens once, on the next
    /// frame, and the flag is then cleared.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Dirty)
        {
            Refresh(null);
            m_Dirty = false;
        }
    }

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        Refresh(null);
        // Cleared because Refresh has just run, so the next OnUpdate does not repeat it.
        m_Dirty = false;
    }

    /// <summary>
    /// Only starts the SDK request; the button text changes when Refresh runs again.
    /// </summary>
    public void OnFaceBook()
    {
        Debuger.Log("OnFaceBookBtn");
        if (!BindingData.Ins.IsFacebookBinded)
        {
            ChannelSDKManage.Instance.BindingToPlatform(Platform.FACEBOOK);
        }
        else
        {
            ChannelSDKManage.Instance.UnbindingToPlatform(Platform.FACEBOOK);
        }
    }

    /// <summary>
    /// Acts on the Google binding and the m_GC button fields.
    /// </summary>
    public void OnGameCenter()
    {
        Debuger.Log("OnGameCenterBtn");

        if (!BindingData.Ins.IsGoogleBinded)
        {
            ChannelSDKManage.Instance.BindingToPlatform(Platform.GOOGLE);
        }
        else
        {
            ChannelSDKManage.Instance.UnbindingToPlatform(Platform.GOOGLE);
        }
    }

    public UILabel m_FBBtnLabel;
    public UILabel m_GCBtnLabel;
    public UILabel m_TipsLabel;

    public UISprite m_FBBtnSprite;
    public UISprite m_GCBtnSprite;

    /// <summary>
    /// The sprite shows the action the button will take: bindSpriteName while unbound,
    /// unbindSpriteName while bound.
    /// </summary>
    private const string bindSpriteName = "Store_Button";
    private const string unbindSpriteName = "Account_Button_Red";
}
