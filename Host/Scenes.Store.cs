// The MainUI scene's store, recharge, VIP, lottery and gift-code pages, as the scene holds them.
using UnityEngine;
using static Program;
using PageEvent = BasePage.PageEvent;

static partial class Scenes
{
    static void StorePages(PageManager pm)
    {
        const string S = Pg + "StorePage/", R = Pg + "LotteryRewardPage/", V = Pg + "VIPInfoPage/", E = Pg + "ExchangePage/", L = "UI Root/LackTipBox/Body/";

        // The draw's reward page: a block (with its grid) each for one, ten and any number of rewards.
        var reward = Page<LotteryRewardPage>("LotteryRewardPage", "m_DrawItemCtrl", Fill(C<LotteryRewardItemCtrl>("~/RewardItem")),
            "m_UICamera", C<Camera>(R + "UICamera"), "m_SpecialCamera", C<Camera>(R + "SpecialCamera"), "m_Delay", 0.3f,
            "m_OnceAwardBlock", R + "Once", "m_TensAwardBlock", R + "Tens", "m_AnyAwardBlock", R + "Any");
        foreach (var b in new[] { "Once", "Tens", "Any" }) C<UIGrid>(R + b + "/Grid");
        Btn(R + "AnotherOne", reward, "OnClickAnotherOne"); Btn(R + "AnotherTen", reward, "OnClickAnotherTen");
        Btn(R + "Share", reward, "OnSpecialBlockShare"); Btn(R + "Back", reward, "OnGoBack");
        Set(pm, "m_LotteryRewardPage", reward);

        // The store: a tab each for the lottery and the stores of keys, coins, diamonds (recharge) and items.
        var lottery = new StorePage.LotteryInfo { ItemPrefabs = new[] { Fill(C<LotteryStoreItemCtrl>("~/LotteryItem", "m_FreeDrawText", "免费",
            "m_FreeTicketText", "免费", "m_FreeTicketTimerFormat", "{0}后免费", "m_OutOfFreeTicketsToday", "今日免费次数已用完")) }, ItemContainer = C<UIGrid>(S + "Lottery/Grid") };
        var item = Fill(C<StoreItemCtrl>("~/StoreItem"));
        Btn("~/StoreItem/Buy", item, "OnClickBuy");
        string[] tabs = { "Lottery", "Key", "Coin", "Diamond", "Item" };
        int[] stores = { 0, 50002, 50003, 50004, 50001 };
        var views = new StorePage.StoreInfo[4];
        var pageTabs = new TabbedPage.PageTab[5];
        for (int i = 0; i < tabs.Length; i++)
        {
            string T = S + "Tabs/" + tabs[i];
            pageTabs[i] = new TabbedPage.PageTab { Tab = Fill(C<TabButton>(T, "m_Button", C<UIButton>(T), "m_OnLabel", Lbl(T + "/OnLabel", tabs[i]),
                "m_OffLabel", Lbl(T + "/OffLabel", tabs[i]))), Content = C<QsElementContainer>(S + tabs[i]) };
            if (i > 0) views[i - 1] = new StorePage.StoreInfo { StoreId = stores[i], ItemPrefab = item, ItemContainer = C<UIGrid>(S + tabs[i] + "/Grid") };
        }
        var store = Page<StorePage>("StorePage", "m_Tabs", pageTabs, "m_StoreViews", views, "m_LotteryView", lottery, "m_LotteryRewardPage", reward,
            "needMoreText", "再充值", "textPaySuccess", "{0}钻石已到账", "textPaySuccessTips", "{0}钻石已到账", "textPaySuccessWaiting", "充值处理中，请稍候",
            "m_BackButton", Go(S + "Back", RedirectButton.Mode.Return));
        for (int i = 0; i < 4; i++) // the menu's key, coin and diamond buttons and the home page's Lottery button open their tabs
            Set(C<RedirectButton>(new[] { Pg + "HomePage/Lottery", Pg + "MainUIMenu/Content/Key", Pg + "MainUIMenu/Content/Coin", Pg + "MainUIMenu/Content/Diamond" }[i]),
                "m_RedirectTo", store, "m_RedirectEvent", new PageEvent(i));

        // The lack-of tip over every page: its body shows when the code asks.
        var lack = Fill(C<LackTipBox>("UI Root/LackTipBox", "m_Body", Off(L.TrimEnd('/')), "m_Title", Lbl(L + "Title"), "m_Message1", L + "Message1",
            "m_Message2", L + "Message2", "m_Message3", L + "Message3", "m_BuyLeftTimes", Lbl(L + "Message1/LeftTimes"), "m_BuyCount", Lbl(L + "Message1/BuyCount"),
            "m_CostCount", Lbl(L + "Message1/CostCount"), "m_BuyIcon", C<UISprite>(L + "Message1/BuyIcon"), "m_CostIcon", C<UISprite>(L + "Message1/CostIcon"),
            "m_VipCost", Lbl(L + "Message3/Cost"), "m_VipIcon", C<UISprite>(L + "Message3/Vip")));
        Lbl(L + "Message2/Text", "钻石不足，是否前往商店充值？");
        Btn(L + "Yes", lack, "OnYes"); Btn(L + "No", lack, "OnHide");

        // VIP: a page a level (1-10) with its text, prices, gift and buy button, which takes no touch while the gift can't be bought.
        var vip = Page<VIPInfoPage>("VIPInfoPage", "m_ContainerGrid", C<UIGrid>(V + "Scroll/Grid"), "scrollView", C<SpringPanel>(V + "Scroll"), "needMoreText", "再充值");
        C<UIPanel>(V + "Scroll", "depth", 1);
        var levels = new GameObject[10];
        var gifts = new ModelListCtrl[10];
        for (int i = 0; i < 10; i++)
        {
            string P = V + "Scroll/Grid/V" + (i + 1);
            Lbl(P + "/ScrollView/grid/Item/LabelInfo"); Lbl(P + "/SaleInfo/LV1"); Lbl(P + "/SaleInfo/LV2");
            C<UIScrollView>(P + "/ScrollView"); C<UIPanel>(P + "/ScrollView", "depth", 2);
            C<UISprite>(P + "/ButtonBuy/Sprite-On"); C<UISprite>(P + "/ButtonBuy/Sprite-Off"); C<BoxCollider2D>(P + "/ButtonBuy");
            C<UISprite>(P + "/LabelText/VFlag"); C<UISprite>(P + "/SaleInfo/VFlag");
            Btn(P + "/ButtonBuy", vip, "FuncCheckBuyGift");
            levels[i] = Obj(P);
            gifts[i] = ModelList(P + "/Gift");
        }
        Set(vip, "VipPages", levels, "m_ModelList", gifts);
        Btn(V + "Prev", vip, "OnMovePreLevel"); Btn(V + "Next", vip, "OnMoveNextLevel"); Btn(V + "Recharge", vip, "FuncGotoStore");
        Go(V + "Back", RedirectButton.Mode.Return);
        Set(Go(S + "Vip"), "m_RedirectTo", vip, "m_RedirectEvent", new PageEvent(0));

        // Gift codes: the settings page's exchange entry (shown when the server's flags allow it) opens the code page.
        var exchange = Page<ExchangePage>("ExchangePage", "m_InputName", C<UIInput>(E + "Input", "characterLimit", 8, "label", Lbl(E + "Input/Label")),
            "m_CodeEmpty", "请输入8位礼品码", "m_CodeUesd", "该礼品码已使用", "m_CodeInvalid", "礼品码无效");
        Btn(E + "OK", exchange, "OnExchangeClicked"); Go(E + "Back", RedirectButton.Mode.Return);
        Page<SystemSettingPage>("SystemSettingPage", "m_Exchange", Obj(Pg + "SystemSettingPage/Exchange"));
        Set(Go(Pg + "SystemSettingPage/Exchange"), "m_RedirectTo", exchange);
    }

    // The activity page's VIP gifts: a page a level (from the grid page prefab) to scroll through, and
    // the older single-level detail with its arrows; in the activity page's prefab, made once.
    static void VipGiftPages()
    {
        const string G = "~/ActivityPage/VipGift/", D = "~/ActivityPage/VipDetail/", P = "~/VipGiftGrid/";
        var grid = Fill(C<VipGiftGridPage>("~/VipGiftGrid", "m_ModelList", ModelList(P + "Gift")));
        Set(grid, "btn_Recharge", Btn(P + "Recharge", grid, "FuncGotoStore"), "btn_GetAward", Btn(P + "GetAward", grid, "FuncCheckBuyGift"));
        C<UIPanel>(G + "Scroll", "depth", 1); C<SpringPanel>(G + "Scroll");
        var gifts = Page<VipGiftPage>("~/ActivityPage/VipGift", "m_ScrollView", C<UIScrollView>(G + "Scroll"), "m_grid", C<UIGrid>(G + "Scroll/Grid", "cellWidth", 600f),
            "m_VipGridPagePrefab", grid.gameObject);
        Set(gifts, "btn_MoveLeft", Btn(G + "Left", gifts, "FuncMoveLeft"), "btn_MoveRight", Btn(G + "Right", gifts, "FuncMoveRight"));
        var detail = Page<VipDetailCtrl>("~/ActivityPage/VipDetail", "m_ModelList", ModelList(D + "Gift"));
        Set(detail, "btn_Recharge", Btn(D + "Recharge", detail, "FuncGotoStore"), "btn_GetAward", Btn(D + "GetAward", detail, "FuncGetAward"),
            "btn_MoveLeft", Btn(D + "Left", detail, "FuncMoveLeft"), "btn_MoveRight", Btn(D + "Right", detail, "FuncMoveRight"));
    }
}
