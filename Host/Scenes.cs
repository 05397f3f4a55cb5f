// The scenes, as the game's scenes hold them: the project's own components with the inspector values
// their code reads, text assets from the data files, and blank widgets where a scene holds art.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Program;

static partial class Scenes
{
    // Prefabs (under "~", kept and never woken): the message box and the globals that MainEntry spawns.
    static bool s_Made;
    /// <summary>
    /// Runs its body once per process: every later call, whether from Start, Login, Redirect,
    /// MainUI or MockServerConf, returns at the guard, so building another scene in the same run
    /// adds none of these prefabs again.
    /// </summary>
    static void Prefabs()
    {
        if (s_Made) return;
        s_Made = true;
        // The box's text and title go in as paths and their labels are made just below. The Yes,
        // No and OK buttons are wired back to the box's own click handlers.
        var box = C<MessageBox>("~/MessageBox", "m_Text", "~/MessageBox/Text", "m_Title", "~/MessageBox/Title",
            "m_Background", C<UISprite>("~/MessageBox/Background"), "m_YesButton", "~/MessageBox/Yes", "m_NoButton", "~/MessageBox/No", "m_OKButton", "~/MessageBox/OK");
        Lbl("~/MessageBox/Text"); Lbl("~/MessageBox/Title");
        Btn("~/MessageBox/Yes", box, "OnYesClicked"); Btn("~/MessageBox/No", box, "OnNoClicked"); Btn("~/MessageBox/OK", box, "OnOKClicked");
        // Only the Yes and No labels are stored on the box; the OK label gets its text but no
        // field.
        Set(box, "m_YesText", Lbl("~/MessageBox/Yes/Label", "Yes"), "m_NoText", Lbl("~/MessageBox/No/Label", "No"));
        Lbl("~/MessageBox/OK/Label", "OK");

        C<ScreenResolution>("~/Globals");
        // Each tip lives 3 seconds. With keys at 0 and 1, the speed curve stays 1 throughout,
        // while the alpha curve falls in a straight line: 0.5 at time 0.5 and 0 at its end.
        C<TipsBox>("~/Globals/TipsBox", "m_TipsItemPrefab", Lbl("~/TipsItem"), "m_LifeTime", 3f,
            "m_SpeedCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)), "m_AlphaCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
        C<UISprite>("~/TipsItem/Bg"); // TipsBox sizes the item's first child, its background
        C<FloatingTips>("~/Globals/FloatingTips", "m_Camera", C<Camera>("~/Globals/FloatingTips/Camera"), "m_Container", "~/Globals/FloatingTips/Container",
            "m_Label", Lbl("~/Globals/FloatingTips/Container/Label"), "m_Frame", C<UISprite>("~/Globals/FloatingTips/Container/Frame"));
        C<SoundManager>("~/Globals/SoundManager");

        // The config prefab that SyncBundles instantiates: every table reader with its table.
        const string T = "Tables/";
        // Each reader sits on its own child of ~/Configs and gets its tables as paths under
        // Tables/. Only NameData and PingbiData read from Text/, and Settings gets no file.
        C<BattleDataConf>("~/Configs/Battle", "m_BattleModeCsv", T + "BattleMode.csv", "m_BattleChapterCsv", T + "BattleChapter.csv", "m_BattleFieldCsv", T + "BattleField.csv");
        C<ComPropModelConf>("~/Configs/ComProp", "m_PropsText", T + "ComPropModel.csv");
        ActorConfigs(T);
        C<EquipModelConf>("~/Configs/Equip", "m_EquipText", T + "EquipModel.csv", "m_EquipLevelText", T + "EquipLevel.csv");
        C<GemModelConf>("~/Configs/Gem", "m_PropsText", T + "GemModel.csv");
        C<EndlessPropModelConf>("~/Configs/EndlessProp", "m_PropsText", T + "EndlessPropModel.csv", "m_PropInfo", EndlessBuffs());
        C<PlayerOptionsConf>("~/Configs/PlayerOptions", "m_OptionsCsv", T + "PlayerOptions.csv");
        C<VipLevelInfoConf>("~/Configs/Vip", "m_OptionsCsv", T + "VipLevelInfo.csv");
        C<TradeDataConf>("~/Configs/Trade", "DealTable", T + "TradeData.csv");
        C<LotteryDataConf>("~/Configs/Lottery", "DealTable", T + "LotteryData.csv");
        C<TaskDataConf>("~/Configs/Task", "m_Activities", T + "TaskActivities.csv", "m_Tasks", T + "Tasks.csv");
        C<PvpDataConf>("~/Configs/Pvp", "PvpArenaCsv", T + "PvpArena.csv");
        C<ActivityDataConf>("~/Configs/Activity", "m_ActivityCsv", T + "ActivityData.csv", "m_ActivityDescCSv", T + "ActivityMainDesc.csv");
        C<FirstRewardDataConf>("~/Configs/FirstReward", "FirstRewardCsv", T + "FirstRewardData.csv");
        C<BroadcastDataConf>("~/Configs/Broadcast", "m_ConfigCsv", T + "BroadcastData.csv");
        C<ErrorMessageConf>("~/Configs/ErrorMessage", "m_ErrorMsgText", T + "ErrorMessage.csv");
        C<ConceptsConf>("~/Configs/Concepts", "m_ConceptsCsv", T + "Concepts.csv");
        C<NameDataConf>("~/Configs/NameData", "m_NameTextAsset", "Text/NameData.txt");
        C<PingbiDataConf>("~/Configs/PingbiData", "m_PingbiTextAsset", "Text/PingbiData.txt");
        C<SettingsDataConf>("~/Configs/Settings");
        // Six blank name colours, indexes 0 to 5, and five portrait names, portrait0 to portrait4.
        C<UIDisplayConf>("~/Configs/UIDisplay", "m_PropNameColor", Enumerable.Range(0, 6).Select(grade => new UIDisplayData.PropNameColor()).ToArray(), "PortraitNames", new[] { "portrait0", "portrait1", "portrait2", "portrait3", "portrait4" });

        // The loading screen gets three empty level tips.
        C<LoadingUI>("~/LoadingUI", "m_ProgressBar", C<UIProgressBar>("~/LoadingUI/Bar"), "m_Widget", C<UISprite>("~/LoadingUI/Background"),
            "m_TipLabel", Lbl("~/LoadingUI/Tip"), "m_LevelTips", new[] { "", "", "" });
        ProfilePrefabs();
    }

    // MainEntry spawns the globals in every scene; the first scene's sequence starts with the message box.
    static void Entry(bool first)
    {
        // Start passes true; Pages and Redirect pass false, so in their scenes the sequence holds
        // only the globals prefab.
        C<MainEntry>("MainEntry", "m_Sequence", first ? new object[] { "~/MessageBox", "~/Globals" } : new object[] { "~/Globals" });
    }

    public static void Start()
    {
        // Prefabs comes first because the entry sequence below names ~/MessageBox and ~/Globals,
        // which it builds.
        Prefabs();
        Entry(true);
        C<GameMetaConf>("Main", "m_ConfigFile", "GameMeta.txt");
        C<ChannelInfoConf>("Main", "csv", "Tables/ChannelInfo.csv");
        C<UISprite>("Main/Splash/Logo", "spriteName", "logo");
        var item = new Intro.Item { go = Obj("Main/Splash"), showTime = 1f };
        // The CG item comes before the splash in the list and is the only one flagged
        // playOnlyFirstTime; each item shows for one second.
        C<Intro>("Main", "m_Sequences", new List<Intro.Item> { IntroCG(), item });
        C<Benchmark>("Benchmark", "m_Root", "Benchmark/Root");
    }

    // A page manager with its containers under "UI Root/PageManager"; pages go under its Inactive container.
    const string PM = "UI Root/PageManager", Pg = PM + "/Inactive/";
    /// <summary>
    /// Wires the shared dimmer, waiting block, input blocker and loading UI into one manager. A
    /// null menu, as Login passes, leaves m_MenuPage unset; MainUI passes MainUIMenu. The Net
    /// updater is handed the manager built here.
    /// </summary>
    static PageManager Pages(string home, string menu)
    {
        Entry(false);
        C<UIPanel>(PM + "/Dimmer");
        C<WaitingBlock>("UI Root/WaitingBlock", "m_Dimmer", Off("UI Root/WaitingBlock/Dimmer"));
        var pm = C<PageManager>(PM, "m_PanelActiveContainer", PM + "/Active", "m_PanelInactiveContainer", PM + "/Inactive",
            "m_PopupDimmer", PM + "/Dimmer", "m_WaitingBlock", "UI Root/WaitingBlock", "m_InputBlocker", Off("UI Root/InputBlocker"),
            "m_LoadingUI", "~/LoadingUI", "m_HomePage", Pg + home, "m_ErrorRetry", "重试", "m_ErrorReload", "重新登录");
        if (menu != null) Set(pm, "m_MenuPage", Pg + menu);
        C<QsNetOperationUpdater>("Net", "m_Pagemanager", pm);
        return pm;
    }

    static T Page<T>(string name, params object[] fields) where T : BasePage
    {
        // For example, Page<HomePage>("HomePage") lands at UI Root/PageManager/Inactive/HomePage.
        string path = name.StartsWith("~") ? name : Pg + name; // a page inside a prefab: under "~"
        C<UIPanel>(path);
        return Fill(C<T>(path, fields));
    }

    public static void Login()
    {
        Prefabs();
        // First, so PrepareGame starts before the lobby page: on a second pass (after a logout) it asks the lobby to log in on its own.
        var sync = C<SyncBundles>("Prepare");
        var prepare = C<PrepareGame>("Prepare");
        const string L = Pg + "AccountLobbyPage/";
        // The network component reads its key from Text/NetKey.txt and compresses with a pack size
        // of 1024; the lobby page takes it as m_Network.
        var net = C<NetStartTest>("Net", "keyText", "Text/NetKey.txt", "isCompress", true, "compressPackSize", 1024);
        Lbl(L + "Progress"); Lbl(L + "Version"); Off(L + "QQDimmer"); Obj(L + "ButtonsMSDK");
        // m_FirstBattleFieldID is 101001, the field whose level Normal_0 FirstBattleGuide sets up.
        var lobby = Page<AccountLobbyPage>("AccountLobbyPage", "m_Network", net, "m_ProgressLabel", L + "Progress",
            "m_ButtonsMSDK", L + "ButtonsMSDK", "m_ButtonsTouristOnly", L + "ButtonsTourist", "m_Text", "Text/LoginProgress.txt",
            "m_LoginErrorUtil", "Text/LoginError.txt", "m_VersionLabel", L + "Version", "m_QQDimmer", L + "QQDimmer", "m_FirstBattleFieldID", 101001);
        Btn(L + "ButtonsTourist/Guest", lobby, "OnPlayWithTemporaryAccount");
        Btn(L + "SignIn", lobby, "TryAutoLogin");

        // The name input takes at most 12 characters; the five messages are the box's refusals of
        // a name.
        var reg = C<RegisterBox>(L + "RegisterBox", "m_lobbyPage", lobby, "m_UIInput", C<UIInput>(L + "RegisterBox/Input", "characterLimit", 12,
            "label", Lbl(L + "RegisterBox/Input/Label")), "m_NameEmpty", "名字不能为空", "m_NameExists", "该名字已被使用",
            "m_NamePingbi", "名字含有敏感词", "m_NameTooLong", "名字太长", "m_NameInvalid", "名字含有非法字符");
        Btn(L + "RegisterBox/OK", reg, "OnOKClicked"); Btn(L + "RegisterBox/Random", reg, "OnRandomClicked");
        Off(L + "RegisterBox");
        var dis = C<DisclaimerBox>(L + "DisclaimerBox", "m_TextAsset", "Text/Disclaimer.txt", "m_LabelContent", Lbl(L + "DisclaimerBox/Content"),
            "m_LabelTitle", Lbl(L + "DisclaimerBox/Title"), "m_LabelGroup", Lbl(L + "DisclaimerBox/Group"));
        Off(L + "DisclaimerBox");
        Set(lobby, "m_RegisterBox", reg, "m_DisclaimerBox", dis);

        var ann = Page<SysAnnouncementPage>("SysAnnouncementPage", "m_ContentLabel", Lbl(Pg + "SysAnnouncementPage/Content"));
        Btn(Pg + "SysAnnouncementPage/Next", ann, "OnButtonClicked");
        // The manager is built after the lobby and announcement pages exist, with the lobby as its
        // home page and no menu.
        Pages("AccountLobbyPage", null);

        // The completions chain: PrepareGame's calls SyncBundles.StartDownload, and the sync's
        // calls the lobby's PopUpAnnouncementPage, so the announcement comes after both steps.
        // m_Configs points at the config prefab that Prefabs built.
        Set(sync, "m_AccountLobbyPage", lobby, "m_ProgressLabel", Lbl("Prepare/Progress"),
            "m_SubProgressLabel", Lbl("Prepare/SubProgress"), "m_Configs", "~/Configs", "m_OnSyncComplete", new EventDelegate(lobby, "PopUpAnnouncementPage"));
        Set(prepare, "m_AccountLobbyPage", lobby, "m_ProgressLabel", "Prepare/Progress", "m_OnSyncComplete", new EventDelegate(sync, "StartDownload"));
    }

    public static void Redirect()
    {
        Prefabs();
        Entry(false);
        // No page manager here: only the globals are spawned, and RedirectScene gets the shared
        // loading UI.
        C<RedirectScene>("Redirect", "m_LoadingUI", "~/LoadingUI");
    }

    // A page button: NGUI button, its art, its label and its new-event badge, opening m_RedirectTo as the inspector says.
    static RedirectButton Go(string path, RedirectButton.Mode mode = RedirectButton.Mode.Push)
    {
        // The label takes the path's last segment as its text, so Go(H + "Training") shows
        // "Training". The badge is a sprite named New at path/New. Back buttons pass Mode.Return;
        // the rest default to Push.
        C<UIButton>(path); C<UISprite>(path); Lbl(path + "/Label", path.Substring(path.LastIndexOf('/') + 1));
        return C<RedirectButton>(path, "m_Direction", mode, "m_NewEventNotify", New(path));
    }

    static UISprite New(string path) { return C<UISprite>(path + "/New", "spriteName", "New"); }

    public static void MainUI()
    {
        Prefabs();
        // This B is the broadcast bar's path, H + "Broadcast/", and inside MainUI it hides any
        // other B.
        const string H = Pg + "HomePage/", M = Pg + "MainUIMenu/", B = H + "Broadcast/";
        var home = Page<HomePage>("HomePage", "m_BroadcastBar", Off(H + "Broadcast"), "m_BroadcastLabel", Lbl(B + "Label"),
            "m_BroadcastFade", B + "Label", "m_BroadcastTweener", B + "Label", "m_BroadcastBg", C<UISprite>(B + "Bg"),
            "m_KnightName", Lbl(H + "Name"), "m_Ability", Lbl(H + "Ability"), "m_FinalScoreGain", Lbl(H + "ScoreGain"),
            "m_FinalCoinGain", Lbl(H + "CoinGain"), "m_PortraitTexture", H + "Portrait", "m_PortraitSprite", H + "Portrait/Frame",
            "m_EndlessEffect", H + "EndlessEffect", "m_BattleEffect", H + "BattleEffect", "vipSprite", H + "Vip");
        Set(home.m_BroadcastTweener, "onFinished", new[] { new EventDelegate(home, "OnBroadcastDone") }); // a line's scroll ends the broadcast
        // Each name becomes field m_<name> on the home page. For example, "Training" sets
        // m_Training to the button at HomePage/Training, whose m_RedirectTo TrainingPages fills in
        // later and which GuidePages lists as a story control.
        foreach (var b in new[] { "KnightSelect", "PetSelect", "Props", "Task", "Training", "Lottery", "SignIn", "Setting", "Mail", "Activity", "BattleFinite", "BattleInfinite" })
            Set(home, "m_" + b, Go(H + b));
        ProfilePages(home);
        // The key count shows white normally and yellow when full; the menu's Back button returns
        // rather than pushes.
        Page<MainUIMenu>("MainUIMenu", "m_MenuContent", M + "Content", "m_ButtonKey", Go(M + "Content/Key"), "m_ButtonCoin", Go(M + "Content/Coin"),
            "m_ButtonDiamond", Go(M + "Content/Diamond"), "m_LabelKey", M + "Content/Key/Label", "m_LabelMaxKey", Lbl(M + "Content/Key/Max"),
            "m_KeyNormalColor", Color.white, "m_KeyFullColor", Color.yellow, "m_BackButton", Go(M + "Back", RedirectButton.Mode.Return));
        KnightPages(home);
        EventPages();
        BattlePages();
        EndlessPages(home);
        PropPages(home);
        GuidePages();
        TrainingPages();
        // The page manager comes last, after every page sits under Inactive, and is handed to
        // StorePages.
        StorePages(Pages("HomePage", "MainUIMenu"));
    }
}
