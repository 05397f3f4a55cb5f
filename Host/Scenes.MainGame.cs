// The battle scene, as the game's MainGame scene and its prefabs hold it: the root scene with its
// player, pet and level lists (prefabs served as resources), the scene managers with their
// numerical tables, a level per field (ground, two kinds of enemy, a boss, coins, a prop, a chest,
// the end), the HUD and its windows, the scene's singletons and cameras. Animators play placeholder
// controllers: states with their clip lengths, transitions and clip events, as the code reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Program;
using Object = UnityEngine.Object;

static partial class Scenes
{
    const int PlayerLayer = 8, EnemyLayer = 9, PropLayer = 10, UILayer = 5;
    const string B = "~/Battle/", HUD = "UI Game/HUD/";
    const float Road = 1f;

    public static void MainGame()
    {
        Prefabs();
        Entry(false);
        var root = BattleRoot();

        // The scene's singletons and cameras; the network's pump (revive and upload go through it).
        C<QsNetOperationUpdater>("Net");
        Stage<DamageCalculator>();
        BattleHud();
        EndlessGame();
        FirstBattleGuide();
        Serialized(Obj("~/Battle"));
        Copy(root.gameObject, "Root");
        foreach (var r in new[] { "Game", "RootCamera", "UI Game", "Root" }) Serialized(Obj(r));
    }

    // The battle root, a prefab (the self-check links it, MainGame holds a copy), and the prefabs it
    // leads to: the player, pet and level lists (served as resources) and the scene managers.
    static RootScene BattleRoot()
    {
        BattlePrefabs();
        var levels = new Func<string, List<IndirectReference>>(mode => Enumerable.Range(0, 3).Select(i => Resource("Levels/" + mode + "_" + i, Level(mode + "_" + i, mode == "Hard"))).ToList());
        // A prefab for each knight's and pet's InGameID of the tables (one placeholder for all).
        var player = Resource("Battle/Knight", Knight());
        var pet = Resource("Battle/Pet", Pet());
        int knights = FendaTix.ModelHub.Ins.GetModels<FendaTix.KnightModel>().Select(k => k.InGameID + 1).DefaultIfEmpty(1).Max();
        int pets = FendaTix.ModelHub.Ins.GetModels<FendaTix.PetModel>().Select(k => k.InGameID + 1).DefaultIfEmpty(1).Max();
        var root = C<RootScene>(B + "Root", "m_PlayerList", Enumerable.Repeat(player, knights).ToArray(), "m_PetList", Enumerable.Repeat(pet, pets).ToArray(),
            "m_SceneManagerFinite", SceneManagerPrefab<SceneManagerFinite>("SceneManagerFinite"), "m_SceneManagerInfinite", SceneManagerPrefab<SceneManagerInfinite>("SceneManagerInfinite"),
            "m_BattleNormalLevels", levels("Normal"), "m_BattleHardLevels", levels("Hard"), "m_LoadingUI", "~/LoadingUI");
        Set(C<SceneManagerFinite>(B + "SceneManagerFinite"), "m_LevelSequence", new List<IndirectReference>(), "m_ExitStory", Story("ExitStory", 1.5f, Ev("ShowSummaryWindow", 1f)));
        EndlessLevels();
        TrainingLevels(root);
        return root;
    }

    // A copy of a prefab under a scene's object, woken with the scene.
    static GameObject Copy(GameObject prefab, string parent)
    {
        prefab.SetActive(false);
        var copy = (GameObject)Object.Instantiate(prefab);
        prefab.SetActive(true);
        copy.transform.parent = Obj(parent).transform;
        copy.SetActive(true);
        return copy;
    }

    // The battle scenes' singletons (with the damage calculator of their fighters) and cameras.
    static void Stage<TDamage>() where TDamage : DamageCalculator
    {
        C<FastPhysics>("Game", "collisionMask", (LayerMask)((1 << PlayerLayer) | (1 << EnemyLayer) | (1 << PropLayer)), "groundFriction", 30f);
        C<TDamage>("Game");
        C<LUTManager>("Game", "m_TargetMaterial", new Material(new Shader()));
        C<BatchManager>("Game");
        C<ScreenFPSInfo>("Game");
        C<SimpleCoinManager>("Game", "m_ReserveItems", new List<SimpleCoinManager.ReserveItem> { new SimpleCoinManager.ReserveItem { coin = C<SimpleCoin>(B + "Coin"), count = 16 } },
            "m_CollisionLayer", (LayerMask)0);
        C<StoryManager>("Game", "m_StoryCamera", C<Camera>("RootCamera/CamRoot/StoryCamera"), "m_ControlList", new List<StoryManager.Control>(), "m_InputBlockers", new List<GameObject>());
        C<RootCamera>("RootCamera", "m_CamRoot", "RootCamera/CamRoot");
        C<Camera>("RootCamera/CamRoot/Main Camera").clearFlags = CameraClearFlags.SolidColor;
        Obj("RootCamera/CamRoot/Main Camera").tag = "MainCamera";
        C<Camera>("RootCamera/CamRoot/CharacterCamera");
        Obj("RootCamera/CamRoot/CharacterCamera").tag = "CharacterCamera";
    }

    // The HUD: the bars, the score, the time-up banner, the game-over, summary and pause windows, and
    // the skill buttons that TestMainControl binds to the hero.
    static void BattleHud()
    {
        var hud = Hud<ControlUIManager>();
        C<TestMainControl>(HUD.TrimEnd('/'));
        Set(hud, "BloodBar", Bar<BloodBar>(HUD + "Blood"), "MobBloodBar", Bar<MobBloodBar>(HUD + "BossBlood"),
            "DistanceBar", Off(HUD + "Distance"), "CountDown", C<CountDownTips>(Animated(HUD + "CountDown", "CountDown"), "m_UILable", Lbl(HUD + "CountDown/Label"), "m_Container", Off(HUD + "CountDown/Container")),
            "timesUp", C<TimesUp>(Hidden(HUD + "TimesUp"), "m_Type1", C<UISprite>(HUD + "TimesUp/Type1", "spriteName", "TimesUp"),
                "m_Type2", C<UISprite>(HUD + "TimesUp/Type2", "spriteName", "TimesUp"), "m_Type3", C<UISprite>(HUD + "TimesUp/Type3", "spriteName", "EscortEnd")));
        Set(C<MobBloodBar>(HUD + "BossBlood"), "m_EnergyBar", Slider(HUD + "BossBlood/Container/Energy"), "m_DistanceBar", HUD + "Distance");
        Btn(HUD + "Pause", hud, "ShowPauseWindow");
        const string G = HUD + "GameOver/", S = HUD + "Summary/", P = HUD + "PauseWindow/";
        var over = C<GameOverUI>(Hidden(G.TrimEnd('/')), "UIWindow", G + "Window", "m_Diamod", Lbl(G + "Window/Diamond"), "m_WaitingBlock", Waiting(G + "Waiting"),
            "m_ErrorLabel", Error(G + "Error"));
        Btn(G + "Window/Revive", over, "OnReviveClick"); Set(over, "AgainButton", Btn(G + "Window/Again", over, "OnAgainClick").gameObject, "ContinueButton", Obj(G + "Window/Revive"));
        var summary = C<SummaryUIFinite>(Hidden(S.TrimEnd('/')), "m_Stars", Enumerable.Range(1, 3).Select(i => new SummaryUIFinite.StarItem { star = C<UISprite>(Hidden(S + "Star" + i), "spriteName", "Star_On").gameObject, unstar = C<UISprite>(S + "Unstar" + i, "spriteName", "Star_Off").gameObject }).ToArray(),
            "m_StarItemEffect", Off(S + "StarEffect"), "m_Points", C<NumberEffect>(Labelled(S + "Score"), "m_AnimateOnStart", true), "m_Coins", C<NumberEffect>(Labelled(S + "Coins"), "m_AnimateOnStart", true),
            "m_WaitingPage", Waiting(S + "Waiting"), "m_ErrorUI", Error(S + "Error"), "m_Prop", C<UIGrid>(S + "Rewards").gameObject, "m_RewardItem", RewardItem(), "m_FileTitle", Lbl(S + "FailedTitle", "挑战失败").gameObject,
            "m_FileLable", Lbl(S + "FailedLabel", "提升实力后再来挑战").gameObject, "m_LevelUp", S + "KnightUpgrade", "m_Raisepets", S + "PetUpgrade", "m_SettingGems", S + "GemEquip", "m_EquipUpgrade", S + "EquipUpgrade",
            "m_Background", C<UITexture>(S + "Background"), "m_StarRateContainer", S + "StarRate", "m_StarRateDesc", Lbl(S + "StarRate/Desc"), "m_StarRateDescVal", Lbl(S + "StarRate/Value"),
            "m_StarRateDescGreater", "剩余生命高于", "m_StarRateDescLess", "剩余生命低于", "m_ShakeTarget", S + "Stars", "m_RewardInfoPage", C<ReWardPropInfo>(Hidden(S + "RewardInfo")));
        // The window's stars drop in one by one (each shakes it), on unscaled time: the battle behind is frozen.
        Model(S.TrimEnd('/'), Controller(new[] { St("Show", 1.2f, false, null, 0, Ev("Shake", 0.3f), Ev("Shake", 0.6f), Ev("Shake", 0.9f)) }), false).updateMode = AnimatorUpdateMode.UnscaledTime;
        foreach (var b in new[] { "OnClick", "OnReturnToKnightUpgrade", "OnReturnToEquipUpgrade", "OnReturnToPetUpgrade", "OnReturnToGemEquip" })
        {
            string path = b == "OnClick" ? S + "OK" : S + b.Substring(10);
            Btn(path, summary, b);
            Lbl(path + "/Label", path.Substring(S.Length));
        }
        var pause = C<PauseGameUI>(Hidden(P.TrimEnd('/')), "m_CountDown", Lbl(P + "CountDown"), "m_Container", P + "Container");
        Btn(P + "Container/Resume", pause, "OnResumeGame"); Btn(P + "Container/Quit", pause, "OnQuit");
        Lbl(P + "Container/Resume/Label", "继续"); Lbl(P + "Container/Quit/Label", "退出");
        Set(hud, "gameOverUI", over, "summaryUIFinite", summary, "pauseUI", pause);
    }

    // What the HUD of both battle scenes holds: its camera, the float texts, the skill buttons
    // (pressed, not clicked), the power bar, the score; the tips that the hero finds by tag.
    static T Hud<T>() where T : MonoBehaviour
    {
        Obj("UI Game").layer = UILayer;
        C<UICamera>("UI Game/Camera", "eventReceiverMask", (LayerMask)(1 << UILayer));
        Obj("UI Game/Camera").tag = "UICamera";
        var hud = C<T>(HUD.TrimEnd('/'), "UICamera", C<Camera>("UI Game/Camera"), "textContainer", HUD + "Texts",
            "floatText", FloatText("FloatText"), "floatTextCritical", FloatText("FloatTextCritical"), "buffText", FloatText("BuffText"), "speechText", FloatText("SpeechText"),
            "mobInfo", FloatText("MobInfo"), "DamageTextPositionDist", new AnimationCurve(new Keyframe(0, 1), new Keyframe(10, 2)), "Anger", HUD + "Anger/Effect",
            "AngerBar", Slider(HUD + "Anger/Bar"), "ScoreText", Lbl(HUD + "Score"));
        Obj(HUD.TrimEnd('/')).layer = UILayer;
        C<UIWidget>(HUD + "Anger");
        C<BloodBar>(B + "MobInfo", "m_Container", B + "MobInfo", "m_Slider", Slider(B + "MobInfo/Slider"), "m_ColorList", new List<Color> { Color.red });
        foreach (var b in new[] { "Jump", "Sweep", "Sprint", "Jet", "Special" })
        {
            string path = HUD + (b == "Jump" ? "Left/" : "Right/") + b;
            foreach (var part in new[] { "CDMask", "Background", "Foreground", "Lock" }) C<UISprite>(path + "/" + part);
            C<BoxCollider2D>(path);
            Set(hud, "button" + b, C<CDBtnControl>(path));
            C<UIWidget>(HUD + (b == "Jump" ? "Left" : "Right"));
        }
        var tip = Controller(new[] { St("Hidden", 1f, true), St("Shown", 1f, true), St("Fade", 0.3f, false, null, 0, Ev("OnFadeComplete", 0.3f)) },
            "*->Shown:In", "*->Shown:InLong", "*->Fade:Fade", "Fade->Hidden:end");
        Model(HUD + "ComboTips", tip, false);
        C<ComboTips>(HUD + "ComboTips", "m_UILable", Lbl(HUD + "ComboTips/Container/Count"), "m_UILableBlur", Lbl(HUD + "ComboTips/Container/Blur"), "m_Container", Hidden(HUD + "ComboTips/Container"));
        Model(HUD + "GradeTips", tip, false);
        C<GradeTips>(HUD + "GradeTips", "m_Container", Hidden(HUD + "GradeTips/Container"), "m_ContainerBlur", Hidden(HUD + "GradeTips/Blur"));
        foreach (var g in new[] { "Good", "Great", "Perfect" })
            Set(C<GradeTips>(HUD + "GradeTips"), "m_" + g, C<UISprite>(HUD + "GradeTips/Container/" + g, "spriteName", g), "m_" + g + "Blur", C<UISprite>(HUD + "GradeTips/Blur/" + g));
        Model(HUD + "ScreenWound", Controller(new[] { St("Idle", 1f, true), St("Wound", 0.5f) }, "*->Wound:In", "*->Wound:InLong", "Wound->Idle:end"), false);
        C<ScreenWound>(HUD + "ScreenWound");
        foreach (var tagged in new[] { "ComboTips", "GradeTips", "ScreenWound" }) Obj(HUD + tagged).tag = tagged;
        return hud;
    }

    static string Hidden(string path) { Off(path); return path; }
    static string Labelled(string path) { Lbl(path); return path; }

    static T Bar<T>(string path) where T : BloodBar
    {
        return C<T>(path, "m_Container", path + "/Container", "m_Slider", Slider(path + "/Container/Slider"), "m_MobName", Lbl(path + "/Container/Name"),
            "m_LevelName", Lbl(path + "/Container/Level"), "m_ColorList", new List<Color> { Color.red, Color.yellow });
    }

    static UISlider Slider(string path) { return C<UISlider>(path, "foregroundWidget", C<UISprite>(path + "/Foreground")); }

    // A widget whose animator only switches on a bool (the urgent count down, a tip's show).
    static string Animated(string path, string flag)
    {
        Model(path, Controller(new[] { St("Off", 1f, true), St("On", 1f, true) }, "Off->On:" + flag, "On->Off:!" + flag), false);
        return path;
    }

    // A floating text: its animation hides it again.
    static GameObject FloatText(string name)
    {
        Model(B + name, Controller(new[] { St("Show", 1f, false, null, 0, Ev("HideText", 0.8f)) }), false);
        C<FloatTextControl>(B + name, "content", Lbl(B + name + "/Text"));
        return Obj(B + name);
    }

    static InGameWaitingPage Waiting(string path) { return C<InGameWaitingPage>(Hidden(path), "m_Dimmer", Off(path + "/Dimmer")); }

    static ErrorUI Error(string path)
    {
        var e = C<ErrorUI>(Hidden(path), "m_Label", Lbl(path + "/Label"), "m_RetryButton", path + "/Retry", "m_ExitButton", path + "/Exit", "m_OKButton", path + "/OK");
        Btn(path + "/Retry", e, "OnClickRetry"); Btn(path + "/Exit", e, "OnClickExit"); Btn(path + "/OK", e, "OnClickOK");
        return e;
    }

    static GameObject RewardItem()
    {
        C<RewardItemCtrl>(B + "RewardItem", "m_NumLabel", Lbl(B + "RewardItem/Num"), "m_RewardSprite", C<UISprite>(B + "RewardItem/Icon"), "m_FrameSprite", C<UISprite>(B + "RewardItem/Frame"));
        return Obj(B + "RewardItem");
    }

    // A prefab served by Resources.Load at its path, as IndirectReference loads it.
    static IndirectReference Resource(string path, GameObject prefab)
    {
        EngineHost.RegisterResource(path, prefab);
        return new IndirectReference { m_Name = path + ".prefab" };
    }

    // The scene manager prefab with its numerical tables.
    static T SceneManagerPrefab<T>(string name) where T : SceneManager
    {
        C<NumericalData>(B + name, "m_LevelCSVData", "Tables/NumericalLevel.csv", "m_StarRatingCSVData", "Tables/NumericalStarRating.csv",
            "m_ElementDamageCSVData", "Tables/NumericalElementDamage.csv", "m_LevelDropCSVData", "Tables/NumericalLevelDrop.csv");
        return C<T>(B + name, "m_ChestIDList", new List<int>());
    }

    // ---- placeholder animator controllers ----
    static AnimationEvent Ev(string function, float time, int i = 0, float f = 0f, string s = "")
    {
        return new AnimationEvent { functionName = function, time = time, intParameter = i, floatParameter = f, stringParameter = s };
    }

    static RuntimeAnimatorController.State St(string name, float length, bool loop = false, string tag = null, int layer = 0, params AnimationEvent[] events)
    {
        var clip = new AnimationClip { length = length, events = events };
        clip.name = name;
        return new RuntimeAnimatorController.State { name = name, tag = tag, layer = layer, loop = loop, motion = clip };
    }

    // Transitions "From->To:condition,condition" ("*" from any state).
    static RuntimeAnimatorController Controller(RuntimeAnimatorController.State[] states, params string[] transitions)
    {
        var c = new RuntimeAnimatorController();
        c.states.AddRange(states);
        foreach (string t in transitions)
        {
            int arrow = t.IndexOf("->"), colon = t.IndexOf(':', arrow);
            string from = t.Substring(0, arrow), to = colon < 0 ? t.Substring(arrow + 2) : t.Substring(arrow + 2, colon - arrow - 2);
            c.transitions.Add(new RuntimeAnimatorController.Transition { from = from == "*" ? null : from, to = to,
                conditions = colon < 0 ? new string[0] : t.Substring(colon + 1).Split(',') });
        }
        return c;
    }

    // An animated model under path: its animator, and the reflector that hands its events to the caster above.
    static Animator Model(string path, RuntimeAnimatorController controller, bool reflect = true)
    {
        if (reflect) C<AnimatorEventReflector>(path);
        var animator = C<Animator>(path);
        animator.runtimeAnimatorController = controller;
        return animator;
    }

    // A story that plays one state (sending its events) and ends.
    static Story Story(string name, float length, params AnimationEvent[] events)
    {
        Model(B + name, Controller(new[] { St("Play", length, false, null, 0, events), St("End", 1f) }, "Play->End:end"), false);
        return C<Story>(B + name, "m_Sequences", new List<Story.Sequence>(), "m_Buffs", new List<BaseBuff>());
    }

    // An effect that gives itself back to the pool after a while.
    static GameObject Effect(string name, float life = 0.5f)
    {
        C<Poolable>(B + name, "m_AutoDestroy", true, "m_AutoDestroyTime", life);
        return Obj(B + name);
    }

    // ---- what the serializer gives a loaded component: [Serializable] classes made, lists and arrays empty, strings "" ----
    static void Serialized(GameObject root)
    {
        foreach (var c in root.GetComponentsInChildren<Component>(true)) Serialize(c, 0);
    }

    static void Serialize(object o, int depth)
    {
        if (o == null || depth > 6) return;
        for (var t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(o);
                if (ft == typeof(string)) { if (v == null) f.SetValue(o, ""); continue; }
                if (ft == typeof(AnimationCurve)) { if (v == null) f.SetValue(o, new AnimationCurve()); continue; }
                if (typeof(Object).IsAssignableFrom(ft) || ft.IsPrimitive || ft.IsEnum || typeof(Delegate).IsAssignableFrom(ft)) continue;
                if (ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (v == null) f.SetValue(o, v = ft.IsArray ? (object)Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                    foreach (object e in (IEnumerable)v) if (e != null && !(e is Object) && e.GetType().IsClass) Serialize(e, depth + 1);
                    continue;
                }
                if (!ft.IsDefined(typeof(SerializableAttribute), false) || ft.Assembly == typeof(Object).Assembly) continue;
                if (v == null && ft.IsClass && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, v = Activator.CreateInstance(ft));
                if (v == null) continue;
                Serialize(v, depth + 1);
                if (!ft.IsClass) f.SetValue(o, v); // a struct is filled in its boxed copy
            }
    }
}
