// The campaign's pages in MainUI, as the scene holds them: battle select with a tab, a chapter map
// and a star progress per mode, the field's detail, the confirm, sweep and chest pages.
using System.Linq;
using UnityEngine;
using static Program;

static partial class Scenes
{
    /// <summary>
    /// Path prefixes of the select and detail pages in the scene.
    /// </summary>
    const string BS = Pg + "BattleSelectPage/", BD = Pg + "BattleDetailPage/";

    // The modes' tabs: chapter and fields of each, as the battle tables hold them.
    static readonly (string Tab, int Chapter, int[] Fields)[] s_Modes =
    {
        ("Normal", 100101, new[] { 101001, 101002, 101003 }),
        ("Hard", 100201, new[] { 102001, 102002, 102003 }),
    };

    static void BattlePages()
    {
        // The hard-mode tip is a format string with one placeholder.
        var select = Page<BattleSelectPage>("BattleSelectPage", "m_UnlockHardModeTip", "通关{0}后开启", "m_DefaultTabIndex", -1);
        var tabs = new System.Collections.Generic.List<TabbedPage.PageTab>();
        foreach (var mode in s_Modes)
        {
            string m = BS + mode.Tab + "/";
            // Each field button lives under the chapter at a child named by its field id, so the
            // scene's object names must equal the ids.
            var chapter = C<BattleChapterCtrl>(m + "Chapter", "m_BattleChapterId", mode.Chapter, "m_FieldsCtrls", mode.Fields.Select(f => FieldButton(m + "Chapter/" + f, f)).ToArray());
            // There are three chest labels and three reached markers, matching the three chests
            // wired in the loop below.
            var progress = Fill(C<BattleProgressCtrl>(m + "Progress", "m_ChestStarReqs", new[] { Lbl(m + "Progress/Chest0/Stars"), Lbl(m + "Progress/Chest1/Stars"), Lbl(m + "Progress/Chest2/Stars") },
                "m_ChestReached", new object[] { Off(m + "Progress/Chest0/Reached"), Off(m + "Progress/Chest1/Reached"), Off(m + "Progress/Chest2/Reached") }));
            for (int i = 0; i < 3; i++)
            {
                Btn(m + "Progress/Chest" + i, progress, "OnChestClicked");
                // Each chest carries its index 0–2 as IntParam.
                C<QsUIParam>(m + "Progress/Chest" + i, "IntParam", i);
            }
            // TrimEnd gives the mode's root object, e.g. BS + "Normal".
            C<BattleModeCtrl>(m.TrimEnd('/'), "m_ChapterCtrls", new[] { chapter }, "m_BattleProgress", progress, "m_LevelActiveEffect", Obj("~/LevelActiveEffect"));
            // Every tab other than "Normal" gets the hard label.
            string name = mode.Tab == "Normal" ? "普通" : "困难";
            var tab = Fill(C<TabButton>(BS + "Tabs/" + mode.Tab, "m_Button", C<UIButton>(BS + "Tabs/" + mode.Tab), "m_OnLabel", Lbl(BS + "Tabs/" + mode.Tab + "/OnLabel", name),
                "m_OffLabel", Lbl(BS + "Tabs/" + mode.Tab + "/OffLabel", name)));
            C<UISprite>(BS + "Tabs/" + mode.Tab);
            tabs.Add(new TabbedPage.PageTab { Tab = tab, Content = C<QsElementContainer>(m.TrimEnd('/')) });
        }
        // The mode controls follow s_Modes order, the same order as the tabs.
        Set(select, "m_Tabs", tabs, "m_ModeCtrls", s_Modes.Select(x => C<BattleModeCtrl>(BS + x.Tab)).ToArray());
        Go(BS + "Back", RedirectButton.Mode.Return);
        // The home page's battle button opens the select page.
        Set(C<RedirectButton>(Pg + "HomePage/BattleFinite"), "m_RedirectTo", select);

        // m_Start holds the three star objects, switched off.
        var detail = Page<BattleDetailPage>("BattleDetailPage", "m_ModelList", ModelList(BD + "Drops"), "m_Start", new object[] { Off(BD + "Star1"), Off(BD + "Star2"), Off(BD + "Star3") },
            "m_Infinite", "不限", "m_StrenghEnoughColor", Color.green, "m_StrenghNotEnoughColor", Color.red, "m_OutOfTicketTip", "今日次数已用完");
        Btn(BD + "Start", detail, "OnBattleStart");
        Set(detail, "m_WipeOutCardActive", Btn(BD + "WipeOut", detail, "OnClickWipeOut"), "m_LabelWipe", Lbl(BD + "LabelWipe", "三星通关后可扫荡"));
        Lbl(BD + "Start/Label", "开始战斗"); Lbl(BD + "WipeOut/Label", "扫荡");
        Go(BD + "Close", RedirectButton.Mode.Return);
        var confirm = Page<BattleConfirmPage>("BattleConfirmPage");
        Lbl(Pg + "BattleConfirmPage/Text", "敌人很强，确定进入吗？");
        Btn(Pg + "BattleConfirmPage/Continue", confirm, "OnButtonContinue");
        Go(Pg + "BattleConfirmPage/Cancel", RedirectButton.Mode.Return);
        Page<BattleWipeOutPage>("BattleWipeOutPage", "m_ModelListCtrl", ModelList(Pg + "BattleWipeOutPage/Drops"));
        Go(Pg + "BattleWipeOutPage/OK", RedirectButton.Mode.Return);
        Page<ChestInfoPage>("ChestInfoPage", "m_ModelList", ModelList(Pg + "ChestInfoPage/Rewards"));
        Go(Pg + "ChestInfoPage/OK", RedirectButton.Mode.Return);
    }

    // A field's button on a chapter map: passed (with its stars), under way or locked.
    static BattleFieldCtrl FieldButton(string path, int field)
    {
        // The three star sprites switch between the Star_On and Star_Off sprite names.
        return C<BattleFieldCtrl>(path, "m_BattleFieldId", field, "m_Button", C<UIButton>(path), "m_Pass", Off(path + "/Pass"), "m_UnderWay", Off(path + "/UnderWay"),
            "m_Disable", Off(path + "/Disable"), "m_ArrowSprite", C<UISprite>(path + "/UnderWay/Arrow"), "m_StarsActiveName", "Star_On", "m_StarsNotActiveName", "Star_Off",
            "m_Stars", new[] { C<UISprite>(path + "/Pass/Star1"), C<UISprite>(path + "/Pass/Star2"), C<UISprite>(path + "/Pass/Star3") });
    }

    // A list of models (an icon and a count each) on a grid.
    static ModelListCtrl ModelList(string path)
    {
        // The shared item prefab is set up before the list that names it.
        Fill(C<ModelItemCtrl>("~/ModelItem"));
        return C<ModelListCtrl>(path, "m_GridGo", C<UIGrid>(path + "/Grid").gameObject, "m_PropItemPrefab", "~/ModelItem");
    }
}
