/*
 * Shows the account protection page: each Refresh derives a safe or danger state for the account
 * and for its two third-party bindings from BindingData, then fills labels with state text,
 * colors, portrait and nickname. Buttons switch to the binding or change-account pages or log out
 * through the channel SDK.
 */
using UnityEngine;
using IxvaZo;

public class AccountManagePage : BasePage
{
    public const string UNBINDING = "unbinding";
    public const string BINDING = "binding";
    public const string DANGER = "Danger";
    public const string SAVE = "Security";
    private const string SecondPlatform = "Google";

    public Color m_Normal = new Color(0x8a, 0x39, 0x08);
    public Color m_Danger = new Color(191, 45, 6);

    public UILabel m_NikenameLabel;
    public UILabel m_FBLabel;
    public UILabel m_GCLabel;
    public UILabel m_FBStateLabel;
    public UILabel m_GCStateLabel;
    public UILabel m_AccountStateLabel;
    public UILabel m_AdviceLabel;
    public UISprite m_PortraitSprite;

    public static AccountManagePage Ins;

	public override void Awake()
	{
        base.Awake();

        Ins = this;
        // The second-platform label gets its fixed name once, in Awake.
        m_GCLabel.text = SecondPlatform;
	}

    public override void OnEnter(PageEvent p)
    {
        base.OnEnter(p);
        // Refreshing with a null event rebuilds the page from BindingData each time it is entered.
        Refresh(null);
    }

    public override void Refresh(PageEvent p) {
        base.Refresh(p);

        // Every state starts as unbound in the danger color; the per-platform flags are read only
        // when the account as a whole is bound, so a platform shows as bound only if IsBinded and
        // its own flag are both true.
        string gcStateContent = UNBINDING;
        string fbStateContent = UNBINDING;
        
        Color gcStateColor = m_Danger;
        Color fbStateColor = m_Danger;

        string accountprotectState = DANGER;
        Color accountStateColor = m_Danger;

        bool bindAccount = BindingData.Ins.IsBinded;

        if (bindAccount) {
            accountprotectState = SAVE;
            accountStateColor = m_Normal;

            if (BindingData.Ins.IsFacebookBinded) {
                fbStateContent = BINDING;
                fbStateColor = m_Normal;
            }
            if (BindingData.Ins.IsGoogleOrGameCenterBinded) {
                gcStateContent = BINDING;
                gcStateColor = m_Normal;
            }
        }
        // 账号状态
        m_AccountStateLabel.color = accountStateColor;
        m_AccountStateLabel.text = accountprotectState;

        // 未绑定账号的时候显示提示行
        m_AdviceLabel.gameObject.SetActive(!bindAccount);

        // 绑定第三方账号
        m_FBStateLabel.color = fbStateColor;
        m_FBStateLabel.text = fbStateContent;
        m_GCStateLabel.color = gcStateColor;
        m_GCStateLabel.text = gcStateContent;

        //头像
        m_PortraitSprite.spriteName = Player.Ins.PortraitSpriteName;
        m_NikenameLabel.text = Player.Ins.NickName;
    }

    public void OnBindAccount() {
        // SwitchTo replaces this page on the stack rather than pushing over it.
        m_PageManager.SwitchTo(BindingAccountPage.Ins, null);
    }

    public void OnChangeAccount() {
        m_PageManager.SwitchTo(ChangeAccountPage.Ins, null);
    }

    public void OnRestartGame() {
        TipsBox.Show("developing...",false);
    }

    public void DoLogout() {
        ChannelSDKManage.Instance.Logout();
    }
}
