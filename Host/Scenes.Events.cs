// The home page's mail, task, sign-in and activity pages, the announcement popup and the opening-reward
// button, as the MainUI scene holds them; the activity page is a prefab that the hot-update proxy
// page loads by name.
using UnityEngine;
using static Program;

static partial class Scenes
{
    /// <summary>
    /// Static, so it holds for the whole process: once EventPrefabs has run, every later call
    /// returns at once, and a second EventPages reuses the item prefabs and the registered activity
    /// page.
    /// </summary>
    static bool s_EventPrefabs;

    /// <summary>
    /// EventPrefabs runs first, so the item prefabs and the activity page have their controls
    /// before the pages below name them by their "~/" paths; the home page's buttons are pointed at
    /// the finished pages last.
    /// </summary>
    public static void EventPages()
    {
        const string H = Pg + "HomePage/", MB = Pg + "MailBoxPage/", T = Pg + "TaskPage/", S = Pg + "SignGiftPage/";
        EventPrefabs();
        // Each tab pairs a tab button path with a content path, which Tab resolves to a container.
        // The two mail texts fill {0} and {1} with a count and a limit.
        var box = Page<MailBoxPage>("MailBoxPage", "m_MailItemPrefab", "~/MailItem", "m_Tabs", new[] { Tab(MB + "SystemTab", MB + "System"), Tab(MB + "FriendTab", MB + "Friend") },
            "m_SystemMailGrid", MB + "System/Grid", "m_FriendMailGrid", MB + "Friend/Grid", "m_SystemScrollView", MB + "System", "m_FriendScrollView", MB + "Friend",
            "m_FriendMailText", "今日收到钥匙 {0}/{1}", "m_SystemMailText", "邮件 {0}/{1}", "m_NoMailTips", "没有邮件", "m_ReadallContentFormat", "获得{0} x{1}");
        // Each mail list's scroll view gets its own panel at depth 1.
        C<UIPanel>(MB + "System", "depth", 1); C<UIPanel>(MB + "Friend", "depth", 1);
        Btn(MB + "ReadAll", box, "OnReadAllSystemMails");
        Btn(MB + "ReadAllFriend", box, "OnReadAllFriendMails");
        // The viewer shows a mail's rewards through a model list, and it carries the three refusal
        // texts: already read, the key limit, and the day's key gift limit.
        var view = Page<MailViewPage>("MailViewPage", "m_ModelList", ModelList(Pg + "MailViewPage/Rewards"), "m_MailHasBeenRead", "邮件已读",
            "m_KeyNumberExceedLimit", "钥匙已达上限", "m_TakeKeyGiftNumberExceedLimit", "今日收取钥匙已达上限");
        Btn(Pg + "MailViewPage/OK", view, "OnButtonClicked");
        Btn(Pg + "MailViewPage/Cancel", view, "OnButtonCancel");
        Btn(Pg + "AnnouncementPage/OK", Page<AnnouncementPage>("AnnouncementPage"), "OnButtonClicked");

        var tasks = Page<TaskPage>("TaskPage", "m_TaskItemPrefab", "~/TaskItem", "m_Tabs", new[] { Tab(T + "DailyTab", T + "Daily"), Tab(T + "LongTermTab", T + "LongTerm") },
            "m_DailyGrid", T + "Daily/Grid", "m_LongTermGrid", T + "LongTerm/Grid");
        Page<TaskCompletePage>("TaskCompletePage", "m_ModelList", ModelList(Pg + "TaskCompletePage/Rewards"));
        Go(Pg + "TaskCompletePage/OK", RedirectButton.Mode.Return);

        var sign = Page<SignGiftPage>("SignGiftPage", "m_AlignerPrefabGo", "~/SignAligner", "m_ItemPrefabGo", "~/SignGiftItem", "m_TileFormat", "{0}签到",
            "ConfirmUnCheckFacebookShareTip", "确定不再分享吗？", "m_hookButton", C<UIButton>(S + "Share"), "m_SpGou", C<UISprite>(S + "Share/Check"));
        Btn(S + "Share", sign, "OnCheckShareFacebook");

        // The page gets its reward rows from this table path and builds each one from the
        // KaiFuRewardItem prefab.
        var kaifu = Page<KaifuRewardPage>("KaifuRewardPage", "m_ItemPrefab", "~/KaiFuRewardItem", "m_RewardConfigs", "Tables/KaifuReward.csv");
        var pm = C<PageManager>(PM);
        Lbl(H + "KaiFuReward/Today", "今日可领"); Lbl(H + "KaiFuReward/Tomorrow", "明日可领");
        // The button reaches the reward page through the page manager. It gets the Today and
        // Tomorrow labels set just above and the collectable effect from EventPrefabs.
        Btn(H + "KaiFuReward", Fill(C<KaiFuRewardButton>(H + "KaiFuReward", "m_KaifuRewardPage", kaifu, "m_PageManager", pm, "m_CollectableEffect", "~/CollectableEffect",
            "m_GoToday", H + "KaiFuReward/Today", "m_GoTomorrow", H + "KaiFuReward/Tomorrow")), "OnRewardClicked");

        // The proxy holds no activity page of its own. It lists the name "ActivityPage", which
        // EventPrefabs registers, and parents what it loads under the inactive node.
        var proxy = Page<UIHotUpdateProxyPage>("ActivityProxy", "m_Parent", PM + "/Inactive", "m_PageNames", new[] { "ActivityPage" });
        // The redirect passes the same name as the event's string parameter, so the proxy knows
        // which listed page to open.
        Set(C<RedirectButton>(H + "Activity"), "m_RedirectTo", proxy, "m_RedirectEvent", new BasePage.PageEvent { StringParam = "ActivityPage" });
        Set(C<RedirectButton>(H + "Mail"), "m_RedirectTo", box);
        Set(C<RedirectButton>(H + "Task"), "m_RedirectTo", tasks);
        Set(C<RedirectButton>(H + "SignIn"), "m_RedirectTo", sign);
    }

    // Item prefabs, and the activity page that the proxy loads by name: made once, kept.
    static void EventPrefabs()
    {
        if (s_EventPrefabs) return;
        // The flag is set before any of the work, so a nested or repeated call during the build
        // also returns early.
        s_EventPrefabs = true;
        var mail = Fill(C<MailItemCtrl>("~/MailItem", "m_InHour", "一小时内", "m_Today", "今天", "m_NDayAgo", "{0}天前", "m_NWeekAgo", "{0}周前"));
        Btn("~/MailItem", mail, "OnViewMail");
        Btn("~/MailItem/MarkAsRead", mail, "OnMarkAsRead");
        var task = Fill(C<TaskItemCtrl>("~/TaskItem", "m_ModelListCtrl", ModelList("~/TaskItem/Rewards")));
        Btn("~/TaskItem/ButtonClaim", task, "OnButtonClaimClicked");
        // Sign-in tiles wrap after seven per row.
        C<UIGrid>("~/SignAligner", "maxPerLine", 7);
        Lbl("~/SignGiftItem/Received", "已领取"); Lbl("~/SignGiftItem/Pending", "可领取");
        Btn("~/SignGiftItem", Fill(C<SignGiftItemCtrl>("~/SignGiftItem", "m_TipsFormat", "获得{0} x{1}", "m_Received", "~/SignGiftItem/Received", "m_Pending", "~/SignGiftItem/Pending")), "OnTakeGift");
        Lbl("~/KaiFuRewardItem/State0", "明日可领"); Lbl("~/KaiFuRewardItem/State1", "已领取");
        Fill(C<KaiFuRewardItemCtrl>("~/KaiFuRewardItem", "m_ModelListCtrl", ModelList("~/KaiFuRewardItem/Rewards"), "m_State0", "~/KaiFuRewardItem/State0", "m_State1", "~/KaiFuRewardItem/State1"));
        Obj("~/CollectableEffect");

        const string A = "~/ActivityPage/";
        C<UIPanel>("~/ActivityPage");
        C<UIGrid>(A + "Tabs");
        const string F = A + "FirstRecharge/";
        // Both button sprites are named here, so ActivityDetailCtrl can switch the award button
        // between green and gray.
        Lbl(F + "CanGet", "可领取"); Lbl(F + "AlreadyGet", "已领取"); C<UISprite>(F + "GetAward/Green", "spriteName", "Button_Green"); C<UISprite>(F + "GetAward/Gray", "spriteName", "Button_Gray");
        var detail = Fill(C<ActivityDetailCtrl>(A + "FirstRecharge", "m_ModelList", ModelList(F + "Rewards"), "m_JinBian", "~/CollectableEffect",
            "m_LabelCanGet", F + "CanGet", "m_LabelAlreadyGet", F + "AlreadyGet", "m_SpriteButtonGreen", F + "GetAward/Green", "m_SpriteButtonGray", F + "GetAward/Gray"));
        Btn(F + "GetAward", detail, "FuncGetAward");
        Btn(F + "Recharge", detail, "FuncGotoStore");
        Set(detail, "btn_GetAward", F + "GetAward", "btn_Recharge", F + "Recharge");
        VipGiftPages();
        var vip = C<VipGiftPage>(A + "VipGift");
        C<UIPanel>(A + "VipGift", "depth", 1); C<UIPanel>(A + "VipDetail", "depth", 1); // panels inside the page's
        Fill(C<RewardActivityItemCtrl>("~/RewardActivityItem", "m_ModelListCtrl", ModelList("~/RewardActivityItem/Rewards"), "m_TipsClaimed", "已经领取"));
        Btn("~/RewardActivityItem/ButtonClaim", C<RewardActivityItemCtrl>("~/RewardActivityItem"), "OnButtonClaimClicked");
        Btn("~/RewardActivityItem/ButtonClaimed", C<RewardActivityItemCtrl>("~/RewardActivityItem"), "OnButtonClaimedClicked");
        Lbl("~/RewardActivityItem/ButtonClaimed/Label", "已领取");
        Fill(C<CollectActivityItemCtrl>("~/CollectActivityItem", "m_ModelListCtrl", ModelList("~/CollectActivityItem/Rewards"),
            "m_CollectListCtrl", ModelList("~/CollectActivityItem/Collect"), "m_TipsClaimed", "已经领取"));
        Btn("~/CollectActivityItem/ButtonClaim", C<CollectActivityItemCtrl>("~/CollectActivityItem"), "OnButtonClaimClicked");
        // The first two tabs switch on the controllers built above. The other three switch on
        // containers found by path. The reward and collect grids are filled from the item prefabs
        // named here.
        var page = Fill(C<ActivityPage>("~/ActivityPage", "m_FirstRechangeRewardPage", detail, "m_VipGiftPage", vip,
            "m_Tabs", new[] { Tab(A + "Tabs/FirstRecharge", detail), Tab(A + "Tabs/VipGift", vip), Tab(A + "Tabs/Reward", C<QsElementContainer>(A + "Reward")),
                Tab(A + "Tabs/Collect", C<QsElementContainer>(A + "Collect")), Tab(A + "Tabs/CountDown", C<QsElementContainer>(A + "CountDown")) },
            "m_RewardActivityGrid", A + "Reward/Grid", "m_CollectActivityGrid", A + "Collect/Grid", "m_RewardActivityItemCtrl", "~/RewardActivityItem",
            "m_CollectActivityItemCtrl", "~/CollectActivityItem", "m_RewardDesc", Fill(C<ActivityTitleItemCtrl>(A + "Reward/Desc")),
            "m_CollectDesc", Fill(C<ActivityTitleItemCtrl>(A + "Collect/Desc")), "m_CountDownDesc", Fill(C<ActivityTitleItemCtrl>(A + "CountDown/Desc")),
            "m_RewardTabButton", A + "Tabs/Reward", "m_CollectTabButton", A + "Tabs/Collect"));
        // The page is registered under the name the proxy's page list uses, which lets the proxy
        // load it by that name.
        EngineHost.RegisterResource("ActivityPage", page.gameObject);
    }

    // A tab of a tabbed page: its button with the on and off labels, and the content it switches on.
    static TabbedPage.PageTab Tab(string path, object content)
    {
        // The tab's label text is the last path segment, so Pg + "TaskPage/DailyTab" shows
        // "DailyTab". A path with no '/' gives -1 + 1 = 0, so the whole path becomes the label.
        string name = path.Substring(path.LastIndexOf('/') + 1);
        Lbl(path + "/Label-On", name); Lbl(path + "/Label-Off", name);
        var tab = Fill(C<TabButton>(path, "m_Button", C<UIButton>(path), "m_OnLabel", path + "/Label-On", "m_OffLabel", path + "/Label-Off"));
        // The content is either already a QsElementContainer or a path string, which is turned
        // into a container on that object. Any other type makes the string cast throw.
        return new TabbedPage.PageTab { Tab = tab, Content = content as QsElementContainer ?? C<QsElementContainer>((string)content) };
    }
}
