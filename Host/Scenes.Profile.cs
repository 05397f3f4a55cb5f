// The profile, settings and account pages of the home scene, and the developer overlays, as the
// scene holds them: the home page's Setting button and portrait lead to them.
using UnityEngine;
using static Program;

static partial class Scenes
{
    static void ProfilePages(HomePage home)
    {
        const string S = Pg + "SystemSettingPage/", I = Pg + "PlayerInfoPage/", R = Pg + "PlayerRenamePage/", C = Pg + "PlayerReiconPage/",
            A = Pg + "AccountManagePage/", B = Pg + "BindingAccountPage/", X = Pg + "ChangeAccountPage/";
        var setting = Page<SystemSettingPage>("SystemSettingPage", "m_MusicOnOffButton", Switch(S + "Music"), "m_VibrationButton", Switch(S + "Vibration"),
            "m_MessagePushButton", Switch(S + "MessagePush"), "m_BestGraphicsButton", Switch(S + "BestGraphics"), "m_BatterySavingButton", Switch(S + "BatterySaving"),
            "m_WaitingForDevelopment", "敬请期待", "m_CGName", CG);
        Btn(S + "CG", setting, "OnPlayCG"); Btn(S + "Feedback", setting, "OnFeedback"); Btn(S + "Logout", setting, "OnLogout");
        Set(home.m_Setting, "m_RedirectTo", setting);
        BattleRoot(); // which the self-check links: its lists as the tables stand

        var info = Page<PlayerInfoPage>("PlayerInfoPage");
        C<UIButton>(H0 + "Portrait"); C<RedirectButton>(H0 + "Portrait", "m_RedirectTo", info);
        var rename = Page<PlayerRenamePage>("PlayerRenamePage", "m_InputName", C<UIInput>(R + "Input", "label", Lbl(R + "Input/Label")));
        Btn(R + "Random", rename, "OnGenNameClicked"); Btn(R + "ServerRandom", rename, "OnServerGenNameClicked"); Btn(R + "OK", rename, "OnRenameClicked");
        var reicon = Page<PlayerReiconPage>("PlayerReiconPage", "m_AlignerPrefab", "~/PortraitLine", "m_ItemPrefab", "~/PortraitItem");
        Set(Go(I + "Rename"), "m_RedirectTo", rename); Set(Go(I + "Reicon"), "m_RedirectTo", reicon);
        foreach (var p in new[] { I, R, C, A, B, X }) Go(p + "Back", RedirectButton.Mode.Return);

        var account = Page<AccountManagePage>("AccountManagePage");
        Btn(A + "Bind", account, "OnBindAccount"); Btn(A + "Change", account, "OnChangeAccount"); Btn(A + "Logout", account, "DoLogout");
        var binding = Page<BindingAccountPage>("BindingAccountPage");
        Btn(B + "Facebook", binding, "OnFaceBook"); Btn(B + "Google", binding, "OnGameCenter");
        var change = Page<ChangeAccountPage>("ChangeAccountPage");
        Btn(X + "Facebook", change, "OnChangeToFacebook"); Btn(X + "Google", change, "OnChangeToGameCenter");

        // A developer overlay: the ping readout, whose label shows on a tap in dev mode.
        C<PingButton>("UI Root/Ping", "m_Label", Lbl("UI Root/Ping/Label")); C<UISprite>("UI Root/Ping");
        Off("UI Root/Ping/Label");
    }

    const string H0 = Pg + "HomePage/";

    // A settings switch: a toggle that flips on a tap, read and written by the OnOffButton on it.
    static OnOffButton Switch(string path)
    {
        C<UIToggle>(path); C<UISprite>(path); Lbl(path + "/Label", path.Substring(path.LastIndexOf('/') + 1));
        return C<OnOffButton>(path);
    }

    // The portrait picker's row and item, and the self-check prefab that the settings page's feedback
    // button loads from Resources in dev mode: it checks the battle root's references on a label.
    static void ProfilePrefabs()
    {
        C<BGMCtrl>("~/Globals/BGM", "m_Path", "Sound/BGM"); // each scene's music, which the music switch stops and plays (no clip: no art here)
        C<UIGrid>("~/PortraitLine", "maxPerLine", 4);
        Btn("~/PortraitItem", Fill(C<PortraitItemCtrl>("~/PortraitItem")), "OnClicked");
        var check = C<RuntimeSelfCheck>("~/RuntimeSelfCheck", "m_RootScene", C<RootScene>(B + "Root"), "m_Label", Lbl("~/RuntimeSelfCheck/Label"),
            "m_OnGoingTips", "Checking...", "m_CompleteTips", "Check complete");
        Btn("~/RuntimeSelfCheck/Return", check, "OnReturn");
        EngineHost.RegisterResource("RuntimeSelfCheck", check.gameObject);
    }
}
