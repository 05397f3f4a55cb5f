// The knights and pets in the scenes: their config entries and placeholder models (prefabs with the
// components the code takes from them), the knight display (UIActorCtrl, UIBackgroundCtrl) and the
// knight and pet pages of MainUI, with what those pages call on (the lack tip, the global effects).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Program;
using State = UIActorCtrl.UICharState;

static partial class Scenes
{
    // The config entries of the knights and pets: each one's level and star tables; one placeholder
    // model (with its name card), lottery model and background serve them all.
    static void ActorConfigs(string T)
    {
        const string N = "~/NameCard/Container/";
        var card = C<NameCardCtrl>("~/NameCard", "m_Container", N, "m_NameLabel", Lbl(N + "Name"), "m_LevelLabel", Lbl(N + "Level"), "m_Stars", Paths(N + "Star", 4));
        C<UICharacterController>("~/Actor", "m_NameCardAnchor", "~/Actor/NameCardAnchor", "m_NameCardCtrl", card, "m_BlinkEyeParams", new UICharacterController.BlinkEyeParams(),
            "m_PositiveAnimationTriggers", new string[0], "m_PassiveAnimationTriggers", new string[0]);
        C<Animator>("~/Actor/Model");
        C<UILotteryCharacterController>("~/Lottery", "m_NameCardAnchor", "~/Lottery/NameCardAnchor", "m_NameCardCtrl", card);
        foreach (string model in new[] { "~/Actor", "~/Lottery" })
            C<LevelControlEffects>(model, "m_LevelEffects", Paths(model + "/StarEffect", 4));
        C<MeshRenderer>("~/Background/Blur").material = new Material((Shader)null);
        C<UIBackgroundCtrl>("~/Background", "m_BlurBG", "~/Background/Blur", "m_Clear", "~/Background/Clear", "m_FadeRoot", "~/Background/Fade");

        C<KnightModelConf>("~/Configs/Knight", "BaseInfo", T + "KnightModel.csv",
            "conf", new[] { 20001, 20002, 20003 }.Select(id => Local(new KnightModelConf.KnightLocalData(), T + "Knight", id)).ToArray());
        C<PetModelConf>("~/Configs/Pet", "BaseInfo", T + "PetModel.csv",
            "conf", new[] { 30001, 30002 }.Select(id => Local(new PetModelConf.PetLocalData(), T + "Pet", id)).ToArray());
    }

    static TData Local<TData>(TData data, string tables, int id)
    {
        Set(data, "UIPrefab", "~/Actor", "Lottery", "~/Lottery", "UIBackground", "~/Background",
            "LevelTable", tables + "Level_" + id + ".csv", "StarTable", tables + "Star_" + id + ".csv");
        return data;
    }

    static string[] Paths(string path, int n) { return Enumerable.Range(0, n).Select(i => path + i).ToArray(); }

    // A labelled button running target.method (with args); Func: the same held as a FuncButton, with its badge.
    static UIButton Tap(string path, MonoBehaviour target, string method, params Object[] args)
    {
        Lbl(path + "/Label", path.Substring(path.LastIndexOf('/') + 1));
        return Btn(path, target, method, args);
    }

    static FuncButton Func(string path, MonoBehaviour target, string method)
    {
        Tap(path, target, method);
        return C<FuncButton>(path, "m_NewEventNotify", New(path));
    }

    // n slots under path, each clicked with its index (a QsUIParam), as the inspector passes it.
    static T[] Slots<T>(string path, int n, MonoBehaviour target, string method) where T : Component
    {
        return Paths(path, n).Select((p, i) => { Btn(p, target, method, C<QsUIParam>(p, "IntParam", i)); return C<T>(p); }).ToArray();
    }

    // Each field of the page as a blank object under path (a tab's content), named after the field.
    static void Under(object page, string path, params string[] fields)
    {
        foreach (string f in fields) Set(page, f, path + f.Substring(2));
    }

    static TabbedPage.PageTab Tab(string content)
    {
        string tab = content + "Tab", name = content.Substring(content.LastIndexOf('/') + 1);
        var button = C<TabButton>(tab, "m_Button", C<UIButton>(tab), "m_OnSprite", C<UISprite>(tab + "/On"), "m_OffSprite", C<UISprite>(tab + "/Off"),
            "m_OnLabel", Lbl(tab + "/On/Label", name), "m_OffLabel", Lbl(tab + "/Off/Label", name));
        return new TabbedPage.PageTab { Tab = button, Content = C<QsElementContainer>(content) };
    }

    // A select page (knights or pets): select or buy, soul stone activation and its source, details, previous and next.
    static TPage SelectPage<TPage>(string name, State state) where TPage : BasePage
    {
        string P = Pg + name + "/";
        var page = Page<TPage>(name, "m_CharState", state, "m_AvailableText", "出战", "m_CurrentlyUsingText", "出战中", "m_ToBuyText", "{0} {1} 招募",
            "m_ToLotteryText", "宝箱中获得", "m_SelectButtonGo", P + "Select", "m_ViewDetailGo", P + "Detail", "m_SoulStoneGo", P + "SoulStone",
            "m_SoulStoneSlider", P + "SoulStone/Slider", "m_SoulStoneLabel", Lbl(P + "SoulStone/Count"), "m_ActivePlayer", C<UISprite>(P + "InUse", "spriteName", "InUse"));
        Set(page, "m_SelectButton", Func(P + "Select/Button", page, "OnClickSelect"), "m_ViewDetailButton", Func(P + "Detail/Details", page, "OnClickViewDetails"),
            "m_SoulStoneActivate", Tap(P + "SoulStone/Activate", page, "OnClickSoulStoneActivate").gameObject,
            "m_SoulStonePick", Tap(P + "SoulStone/Find", page, "OnFindSoulStoneClicked").gameObject,
            "m_MoveLeft", Func(P + "Prev", page, "OnClickMoveToPrev"), "m_MoveRight", Func(P + "Next", page, "OnClickMoveToNext"));
        return page;
    }

    // An upgrade page after a star up: the stars, sharing and its own back (it hides the menu).
    static TPage StarUpPage<TPage>(string name, State state, int stars) where TPage : BasePage
    {
        var page = Page<TPage>(name, "m_CharState", state, "m_StarLvSpritesBright", Paths(Pg + name + "/Star", stars));
        Tap(Pg + name + "/Share", page, "OnClickShare");
        Go(Pg + name + "/Back", RedirectButton.Mode.Return);
        return page;
    }

    public static void KnightPages(HomePage home)
    {
        // The knight display: the models, backgrounds and cameras the pages set by their CharState. Its
        // Start, which makes the models, comes before the page manager's, which enters the home page.
        Fill(C<UIActorCtrl>("Actors", "m_Lobby", "~/Background"));
        // The UI camera, the containers the name cards find by tag, and the global effects (the lack tip is the store's).
        Obj("UI Root/Camera").tag = "UICamera";
        C<SimpleGesture>("UI Root/Camera", "m_UICamera", C<UICamera>("UI Root/Camera"));
        C<Camera>("UI Root/Camera");
        Obj("UI Root/NameCards").tag = "NameCardContainer";
        Obj("UI Root/FloatUI").tag = "FloatUICamera";
        var effect = C<Poolable>("~/Effect", "m_AutoDestroy", true);
        C<Poolable>("~/AbilityText", "m_AutoDestroy", true);
        C<AbilityChangeEffect>("~/AbilityText", "m_IncGo", "~/AbilityText/Inc", "m_DecGo", "~/AbilityText/Dec", "m_IncLabel", Lbl("~/AbilityText/Inc/Label"),
            "m_DecLabel", Lbl("~/AbilityText/Dec/Label"), "m_Curve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), "m_Duration", 0.8f);
        Set(C<PageManager>(PM), "m_GlobalUIEffectCtrl", Fill(C<GlobalUIEffectCtrl>("UI Root/GlobalUIEffect", "m_PageManager", PM,
            "m_AbilityEffect", effect, "m_AbilityEffectText", "~/AbilityText")));

        const string I = Pg + "KnightInfoPage/", D = I + "Details/", E = I + "Equips/", G = I + "Gems/", P = Pg + "PetInfoPage/";
        var knights = SelectPage<KnightSelectPage>("KnightSelectPage", State.KnightSelect);
        Set(knights, "MSG_TIP_UNLOCK", "通关{0}后解锁", "m_KnightCountText", "已拥有骑士 {0}");
        var pets = SelectPage<PetSelectPage>("PetSelectPage", State.PetSelect);
        Set(pets, "m_PetCountText", "已拥有宠物 {0}");
        Set(home, "m_CharState", State.Lobby);
        Set(home.m_KnightSelect, "m_RedirectTo", knights);
        Set(home.m_PetSelect, "m_RedirectTo", pets);

        // The knight's details with its tabs: details (level and star up, skills), equipment slots, gem slots.
        var info = Page<KnightInfoPage>("KnightInfoPage", "m_CharState", State.KnightInfo, "m_AbilityFormat", "战斗力 {0}", "m_MaxStarLevelFormat", "已满星",
            "m_MaxLevelTip", "已满级", "m_StarsBright", Paths(I + "StarBright", 4), "m_StarsDark", Paths(I + "StarDark", 4),
            "m_Tabs", new List<TabbedPage.PageTab> { Tab(D.TrimEnd('/')), Tab(E.TrimEnd('/')), Tab(G.TrimEnd('/')) },
            "m_Effects", new KnightInfoPage.Effects { m_KnightLevelUp = effect, m_AbilityBarFlash = effect, m_AbilityBarAnchor = Obj(I + "AbilityBarAnchor") },
            "m_LevelEvent", New(I + "DetailsTab"), "m_EquipEvent", New(I + "EquipsTab"), "m_GemEvent", New(I + "GemsTab"),
            "m_NoEquipToPutOnTip", "没有可穿戴的装备", "m_EquipMaxLevelTip", "装备已满级", "m_NoGemToPutOnTip", "没有可镶嵌的宝石", "m_GemEquipLevelNotEnough", "等级不足");
        Under(info, D, "m_SoulStoneCount", "m_SoulStoneSprite", "m_SoulStoneSlider", "m_DamageLabel", "m_HealthLabel", "m_ScoreGainLabel", "m_CriAtkProbLabel",
            "m_CriAtkDamLabel", "m_NextDamageGo", "m_NextHealthGo", "m_NextScoreGainGo", "m_CharFullLevel", "m_CharNotFullLevel");
        Under(info, D + "CharNotFullLevel/", "m_LevelUpCostLabel", "m_LevelUpCostSprite", "m_LevelUpSpecialCostBg", "m_LevelUpSpecialCostPick");
        Set(info, "m_NextDamageLabel", Lbl(D + "NextDamageGo/Value"), "m_NextHealthLabel", Lbl(D + "NextHealthGo/Value"), "m_NextScoreGainLabel", Lbl(D + "NextScoreGainGo/Value"),
            "m_StarLevelUp", Func(D + "StarUp", info, "OnStarLevelUp"), "m_NormalLevelUp", Func(D + "CharNotFullLevel/LevelUp", info, "OnMormalLevelUp"));
        Tap(D + "CharNotFullLevel/LevelUpSpecialCostPick", info, "OnLevelUpMaterialPick");
        Tap(D + "SoulStonePick", info, "OnStarUpMaterialPick");
        var skills = C<KnightSkillCtrl>(D + "Skills");
        Set(skills, "m_SkillSprites", Slots<UISprite>(D + "Skills/Skill", 2, skills, "OnSkillClicked"), "m_SkillLabels", Paths(D + "Skills/Skill", 2).Select(s => s + "/Level").ToArray());
        Set(info, "m_SkillSprites", skills.m_SkillSprites);
        var equips = Slots<EquipItemCtrl>(E + "Slot", 5, info, "OnEquipClicked");
        var gems = Slots<GemItemCtrl>(G + "Slot", 4, info, "OnGemClicked");
        foreach (EquipItemCtrl slot in equips.Concat<EquipItemCtrl>(gems)) Fill(slot).m_SlotId = slot.GetComponent<QsUIParam>().IntParam;
        Under(info, E, "m_EquipPreviewOn", "m_EquipPreviewOff");
        Under(info, G, "m_GemPreviewOn", "m_GemPreviewOff");
        Under(info, G + "GemPreviewOn/", "m_GemNameLabel", "m_GemPreviewSprite", "m_GemPreviewBolder", "m_GemLevelLabel");
        Set(info, "m_EquipItemCtrls", equips, "m_GemItemCtrls", gems, "m_EquipPreviewCtrl", Fill(C<EquipPreviewCtrl>(E + "EquipPreviewOn/Preview")),
            "m_GemEffectNames", Paths(G + "GemPreviewOn/EffectName", 3), "m_GemEffectValues", Paths(G + "GemPreviewOn/EffectValue", 3));
        Tap(E + "EquipPreviewOff/PutOn", info, "OnEquipPutOnClicked"); Tap(E + "EquipPreviewOn/TakeOff", info, "OnEquipTakeOffClicked");
        Tap(E + "EquipPreviewOn/Upgrade", info, "OnEquipUpgradeClicked");
        Tap(G + "GemPreviewOff/PutOn", info, "OnGemPutOnClicked"); Tap(G + "GemPreviewOn/TakeOff", info, "OnGemTakeOffClicked");
        StarUpPage<KnightStarUpPage>("KnightStarUpPage", State.KnightUpgrade, 4);

        var show = Page<CharacterShowPage>("CharacterShowPage", "m_KnightTitle", Lbl(Pg + "CharacterShowPage/KnightTitle", "获得新骑士").gameObject,
            "m_PetTitle", Lbl(Pg + "CharacterShowPage/PetTitle", "获得新宠物").gameObject);
        Tap(Pg + "CharacterShowPage/Share", show, "OnClickShare");
        Go(Pg + "CharacterShowPage/Back", RedirectButton.Mode.Return);

        // The pet's details: level and star up, each with its material's source.
        var pet = Page<PetInfoPage>("PetInfoPage", "m_CharState", State.PetInfo, "m_AbilityText", "战斗力 {0}", "m_CurLevelText", "Lv{0}/{1}", "m_MaxStarLevelText", "已满星",
            "m_MaxLevelTip", "已满级", "m_NormalLevelUpText", "升级", "m_DanLevelUpText", "喂食", "m_Effects", new PetInfoPage.Effects { m_PetLevelUp = effect });
        Set(pet, "m_NormalLevelUp", Func(P + "LevelUp", pet, "OnMormalLevelUp"), "m_LevelUpButtonLabel", P + "LevelUp/Label", "m_StarLevelUp", Func(P + "StarUp", pet, "OnStarLevelUp"),
            "m_LevelUpSpecialMatPick", Tap(P + "LevelUpSpecialMatPick", pet, "OnLevelUpMaterialPick").gameObject);
        Tap(P + "SoulStonePick", pet, "OnStarUpMaterialPick");
        StarUpPage<PetStarUpPage>("PetStarUpPage", State.PetUpgrade, 3);
    }
}
