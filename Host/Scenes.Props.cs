// The MainUI scene's bag, item info and item source pages, and the equipment and gem pages that the
// knight's details and the bag open, as the scene holds them, with their item prefabs.
using System.Linq;
using UnityEngine;
using static Program;
using Return = RedirectButton.Mode;

static partial class Scenes
{
    // An item cell prefab (its own button) and a grid of them, made a row of four at a time.
    // Each overlay's widgets stand inside the overlay that the cell shows or hides.
    static PropItemCtrl PropItem()
    {
        const string P = "~/PropItem/";
        var item = Fill(C<PropItemCtrl>("~/PropItem", "m_Button", C<UIButton>("~/PropItem")));
        Under(item, P + "WearByGo/", "m_WearByMask", "m_WearByLabel");
        Under(item, P + "OperationGo/", "m_OperationLabel");
        Under(item, P + "SelectionHLGo/", "m_SelectionHLSprite");
        Under(item, P + "SelectionCheckGo/", "m_SelectionCheckMask");
        Under(item, P + "NumberGo/", "m_NumberLabel");
        Under(item, P + "LevelGo/", "m_LevelLabel");
        return item;
    }

    static PropWindowCtrl PropWindow(string path)
    {
        return C<PropWindowCtrl>(path, "m_GridGo", C<UIGrid>(path + "/Grid").gameObject, "m_AlignerPrefab", C<UIGrid>("~/PropRow", "maxPerLine", 4).gameObject,
            "m_PropItemPrefab", PropItem().gameObject, "m_SelectMaskGo", Off(path + "/SelectMask"));
    }

    static void PropPages(HomePage home)
    {
        const string B = Pg + "PropBagPage/", Q = B + "EquipBlock/", R = B + "PropBlock/", U = Pg + "EquipPutOnPage/", E = Pg + "EquipUpgradePage/",
            I = Pg + "PropInfoPage/", K = Pg + "PropPickPage/", D = Pg + "CombineDialog/", S = Pg + "EquipSellPage/";

        // Combining (gems, fragments) asks first, then shows what was made; a costly piece is sold after asking.
        var combine = Page<CombineDialog>("CombineDialog", "m_GemText", "宝石合成", "m_EquipText", "装备合成");
        Tap(D + "OK", combine, "OnComfirm"); Go(D + "Close", Return.Return);
        Page<CombineResultPage>("CombineResultPage");
        Go(Pg + "CombineResultPage/OK", Return.Return);
        var sell = Page<EquipSellPage>("EquipSellPage", "m_TipsText", "{0}已出售");
        Tap(S + "OK", sell, "OnComfirm"); Go(S + "Close", Return.Return);

        // The bag: a tab each for equipment, gems, fragments, soul stones and materials over one item window.
        var preview = Fill(C<PropPreviewCtrl>(R + "Preview", "m_NumberDescText", "拥有 {0} 个"));
        Btn(R + "Preview/PreviewTarget", preview, "OnPreviewSpriteClicked"); // where to get it
        var bag = Page<PropBagPage>("PropBagPage", "m_PropWindowCtrl", PropWindow(B + "Window"), "m_GemCombineDialog", combine, "m_PropPreviewCtrl", preview,
            "m_EquipPreview", Fill(C<EquipPreviewCtrl>(Q + "Preview")), "m_Tabs", new[] { "Equips", "Gems", "Fragments", "SoulStones", "Materials" }
                .Select(t => new TabbedPage.PageTab { Tab = Tab(B + "Tabs/" + t).Tab }).ToList(),
            "m_NumberDescText", "拥有 {0} 个", "m_WearEquipCouldNotBeSold", "穿戴中的装备不能出售", "m_WearGemCouldNotBeCombined", "镶嵌中的宝石不能合成",
            "m_TipsText", "{0}已出售", "m_BagEmptyNoEquipText", "还没有装备", "m_BagEmptyNoGemText", "还没有宝石", "m_BagEmptyNoSoulStoneText", "还没有灵魂石",
            "m_BagEmptyNoFragmentText", "还没有碎片", "m_BagEmptyNoMaterialText", "还没有材料",
            "m_GemEvent", New(B + "Tabs/GemsTab"), "m_FragmentEvent", New(B + "Tabs/FragmentsTab"), "m_EquipBlock", Q.TrimEnd('/'), "m_PropBlock", R.TrimEnd('/'));
        Under(bag, Q, "m_EquipSellGo", "m_EquipUpgradeGo");
        Under(bag, R, "m_CombineBlockGo", "m_GemEquipedGo", "m_GemUnCombinableGo");
        Under(bag, R + "CombineBlockGo/", "m_CombineCostLabel", "m_CombineNumberLabel");
        Set(bag, "m_EquipSellPrice", Lbl(Q + "EquipSellGo/Price"), "m_GemWearByLabel", Lbl(R + "GemEquipedGo/WearBy"));
        Tap(Q + "EquipSellGo/Sell", bag, "OnClickSell"); Tap(Q + "EquipUpgradeGo/Upgrade", bag, "OnClickEquipUpgrade");
        Tap(R + "CombineBlockGo/Combine", bag, "OnClickCombine");
        Set(home.m_Props, "m_RedirectTo", bag);

        // Putting on a piece or a gem (the knight's details choose the slot), upgrading a piece with others as material.
        var putOn = Page<EquipPutOnPage>("EquipPutOnPage", "m_PropWindowCtrl", PropWindow(U + "Window"), "m_SelectedGo", U + "Selected",
            "m_EquipBlockGo", U + "Selected/Equip", "m_EquipPreviewCtrl", Fill(C<EquipPreviewCtrl>(U + "Selected/Equip/Preview")),
            "m_GemBlockGo", U + "Selected/Gem", "m_PropPreviewCtrl", Fill(C<PropPreviewCtrl>(U + "Selected/Gem/Preview", "m_NumberDescText", "拥有 {0} 个")),
            "m_ButtonPutonText", "穿戴", "m_ButtonSubstutionText", "替换", "m_EquipAlreadyEquipedText", "已穿戴在该骑士身上", "m_GemAlreadyEquipedText", "已镶嵌在该骑士身上");
        Tap(U + "Selected/PutOn", putOn, "OnEquipButtonClick");
        Set(putOn, "m_ButtonLabel", U + "Selected/PutOn/Label");
        var upgrade = Page<EquipUpgradePage>("EquipUpgradePage", "m_GridGo", C<UIGrid>(E + "Sources/Grid").gameObject, "m_AlignerPrefab", "~/PropRow",
            "m_PropItemPrefab", "~/PropItem", "m_UpgradeEffect", "~/Effect", "m_UpgradeBarEffect", "~/Effect", "m_EquipAlreadyMaxLevelTip", "装备已满级",
            "m_SelectHigherQualityAsSource", "材料的品质高于装备", "m_SelectHighestLevelAsSource", "材料是稀有装备", "m_AtLeastSelectOneSource", "请至少选择一件材料",
            "m_SourceIsFull", "材料已满", "m_ToRecycleFrames", Paths(E + "Recycle/Slot", 4).Select(p => p + "/Frame").ToArray(),
            "m_ToRecycleLevels", Paths(E + "Recycle/Slot", 4).Select(p => p + "/Level").ToArray(), "m_EquipLevelNextGo", E + "LevelNext",
            "m_EquipLevelNextLabel", E + "LevelNext/Label", "m_EquipEffectNextGo", Paths(E + "EffectNext", 3), "m_EquipEffectNextLabel", Paths(E + "EffectNext", 3).Select(p => p + "/Label").ToArray());
        Set(upgrade, "m_ToRecycleSprites", Slots<UISprite>(E + "Recycle/Slot", 4, upgrade, "OnToRecychleItemClicked"));
        Tap(E + "AutoSelect", upgrade, "OnAutoSelectClicked"); Tap(E + "Upgrade", upgrade, "OnUpgradeClicked");
        var gem = Page<GemEquipPage>("GemEquipPage", "m_PropWindowCtrl", PropWindow(Pg + "GemEquipPage/Window"), "m_EquipText", "镶嵌", "m_Substitute", "替换",
            "m_UnequipText", "卸下", "m_EquipFail_NoGemSelected", "请选择宝石");
        Set(gem, "m_GemEquipButton", Func(Pg + "GemEquipPage/Equip", gem, "OnEquipButtonClick"));

        // An item's info (a piece with its effects, anything else with its count), and where to get it: the battles that drop it.
        var item = new PropInfoPage.PropWindow { m_Root = Obj(I + "Prop"), m_NumFormat = "拥有 {0} 个" };
        Under(item, I + "Prop/", "m_PropSprite", "m_FrameSprite", "m_PropName", "m_PropDesc", "m_PropNum");
        var weapon = new PropInfoPage.WeaponWindow { m_Root = C<UIWidget>(I + "Weapon"), m_DescPrefab = Lbl("~/EffectDesc"), m_DescAnchor = Obj(I + "Weapon/Effects").transform };
        Under(weapon, I + "Weapon/", "m_PropSprite", "m_FrameSprite", "m_PropName", "m_PropDesc", "m_Quality", "m_Level");
        Lbl("~/EffectDesc/Value");
        Page<PropInfoPage>("PropInfoPage", "m_PropWindow", item, "m_WeaponWindow", weapon);
        Go(I + "Close", Return.Return);
        var field = Fill(C<BattleFieldItemCtrl>("~/FieldItem", "m_Button", C<UIButton>("~/FieldItem"), "m_OutOfTicketTips", "今日次数已用完", "m_InenterableTips", "关卡尚未开启"));
        foreach (string state in new[] { "EnterableItem", "InEnterableItem" }) // each layout's labels inside it
        {
            string F = "~/FieldItem/" + state + "/";
            Set(field, "m_" + state, new BattleFieldItemCtrl.BattleState { Go = Obj(F.TrimEnd('/')), NameLabel = Lbl(F + "Name"), ChanceLeft = Lbl(F + "ChanceLeft"),
                ModeLabel = Lbl(F + "Mode"), ChapterLabel = Lbl(F + "Chapter") });
        }
        Page<PropPickPage>("PropPickPage", "m_NumFormat", "拥有 {0} 个", "m_BattleFieldNormal", field.gameObject, "m_BattleFieldHard", field.gameObject,
            "m_ClipPanel", C<UIPanel>(K + "Clip", "depth", 1), "m_ScrollView", C<UIScrollView>(K + "Clip"), "m_UIGrid", C<UIGrid>(K + "Clip/Grid"));
        Go(K + "Close", Return.Return);

        // A lottery reward's tile shows the item's info when touched.
        Btn("~/RewardItem", C<LotteryRewardItemCtrl>("~/RewardItem"), "OnRewordClicked");
    }
}
