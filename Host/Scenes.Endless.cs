// Endless mode, its ranking and the PvP arena in the scenes: the endless props' buffs in the config
// prefab; in MainUI the ranking, the props store, the arena's home, match, result and record pages and
// the split-bundle download; in MainGame the endless scene manager's level splits and level
// transition, the props' buff user and the endless summary with its rank change.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Program;
using Return = RedirectButton.Mode;

static partial class Scenes
{
    // The endless props' buffs, by EndlessPropModel's InGameBuffing: a dash, a magnet, a score gain; each used at the run's start.
    static List<PropBuffItem> EndlessBuffs()
    {
        var buffs = new BaseBuff[]
        {
            C<SkillBuff>("~/Buffs/Dash", "m_SkillType", SkillBuff.SkillType.eDash, "m_DashDurationTime", 3f, "m_ShowBuffText", "冲刺"),
            C<MagnetBuff>("~/Buffs/Magnet", "m_DurationTime", 10f, "m_ShowBuffText", "磁铁",
                "m_MagnetData", new MagnetData { SpeedCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)) }),
            C<SummaryBuff>("~/Buffs/Score", "m_IsInfinite", true, "m_ShowBuffText", "分数加成20%", "m_SummaryBuffData", new SummaryBuffData { ExtraScoreRatio = 0.2f }),
        };
        return buffs.Select(b => new PropBuffItem { Type = PropBuffUseType.eFirst, Buff = b }).ToList();
    }

    // A ranking row (a prefab, or the summary's rank change): the sprites by rank, knight and pet index.
    static RankingItemCtrl RankingItem(string path)
    {
        C<TweenScale>(path);
        return Fill(C<RankingItemCtrl>(path, "m_SpriteBgNormal", "Rank_Normal", "m_SpriteBgMine", "Rank_Mine", "m_SpriteBest", new[] { "Rank_1", "Rank_2", "Rank_3" },
            "m_SpriteKnights", new[] { "Knight_20001", "Knight_20002", "Knight_20003" }, "m_SpritePets", new[] { "Pet_30001", "Pet_30002" }, "m_SpritePetEmpty", "Pet_None",
            "m_NoRankLabel", Lbl(path + "/NoRankLabel", "未上榜"), "m_NoScore", Lbl(path + "/NoScore", "暂无成绩")));
    }

    // A wrapping list in its scroll view.
    static UIBetterGrid WrapList(string path)
    {
        C<UIScrollView>(path + "/Scroll");
        C<UIPanel>(path + "/Scroll", "depth", 1);
        return C<UIBetterGrid>(path + "/Scroll/Grid");
    }

    static PvpPlayerInfoCtrl PvpPlayer(string path)
    {
        return Fill(C<PvpPlayerInfoCtrl>(path, "m_UnknownName", "???", "m_UnknownSpriteName", "portrait0"));
    }

    static void EndlessPages(HomePage home)
    {
        const string R = Pg + "InfiniteRankingPage/", P = Pg + "InfinitePropsPage/", H = Pg + "PvpHomePage/", A = H + "Arena/", M = Pg + "PvpMatchPage/",
            Q = Pg + "PvpResultPage/", D = Pg + "DownloadSplitBundlesPage/";

        // The ranking: a tab for the places around the player and one for the top, the day's coin and chest counts.
        var ranking = Page<InfiniteRankingPage>("InfiniteRankingPage", "m_ItemPrefab", RankingItem("~/RankingItem"), "m_WrapContent_NearBy", WrapList(R + "NearBy"),
            "m_WrapContent_Best", WrapList(R + "Best"), "m_Tabs", new List<TabbedPage.PageTab> { Tab(R + "NearBy"), Tab(R + "Best") }, "m_PvpButton", Go(R + "Pvp"));
        Tap(R + "Start", ranking, "OnStartBattleClicked");
        Go(R + "Back", Return.Return);
        Set(home.m_BattleInfinite, "m_RedirectTo", ranking);

        // The props store before a run: a tile a trade of store 50005 (the random prop or a prop), whose count pops when bought.
        var tile = Fill(C<PropStoreItemCtrl>("~/PropStoreItem", "m_TipsMessage", "购买成功", "m_Count", Lbl("~/PropStoreItem/CountFrame/Count")));
        C<TweenScale>("~/PropStoreItem/CountFrame");
        Tap("~/PropStoreItem/Buy", tile, "OnButtonBuy");
        var props = Page<InfinitePropsPage>("InfinitePropsPage", "m_ItemPrefab", tile, "m_Container", C<UIGrid>(P + "Grid"));
        Tap(P + "Enter", props, "OnEnterLevel");
        Go(P + "Back", Return.Return);

        // The arena: its entry (reward or ticket, fee, open or closed with its hours), matching, the result and the records.
        var arena = Fill(C<PvpArenaCtrl>(A.TrimEnd('/'), "m_ArenaId", 100501, "m_TimeInvalid", "竞技场尚未开放", "m_TimeInterval", Lbl(A + "ButtonClosed/Hours")));
        Tap(A + "ButtonOpened", arena, "OnBeginMatching");
        Tap(A + "ButtonClosed", arena, "OnBeginMatching");
        var pvp = Page<PvpHomePage>("PvpHomePage", "m_ArenaCtrlList", new[] { arena });
        Set(pvp, "m_ViewRecord", Func(H + "Records", pvp, "OnViewRecordsClicked"));
        Go(H + "Back", Return.Return);
        Set(C<RedirectButton>(R + "Pvp"), "m_RedirectTo", pvp);
        var match = Page<PvpMatchPage>("PvpMatchPage", "m_Matching", "匹配中{0}", "m_Canceling", "正在取消...", "m_VS", Off(M + "VS"),
            "m_MyInfoCtrl", PvpPlayer(M + "Me"), "m_OpInfoCtrl", PvpPlayer(M + "Opponent"));
        Tap(M + "Cancel", match, "OnCancelClicked");
        foreach (string side in new[] { Q + "MyReult/", Q + "OpResult/", "~/PvpRecordItem/Result" }) // the win, lose and draw badges
            foreach (var badge in new[] { ("Win", "胜利"), ("Lose", "失败"), ("Draw", "平局"), ("Inprogress", "比赛中") }.Take(side.EndsWith("/") ? 3 : 4))
                Lbl(side + badge.Item1, badge.Item2);
        var result = Page<PvpResultPage>("PvpResultPage", "m_OpInprogress", Lbl(Q + "OpInprogress", "对手比赛中"));
        Tap(Q + "Confirm", result, "OnConfirmClicked");
        Page<PvpRecordPage>("PvpRecordPage", "m_ItemPrefab", Fill(C<PvpRecordItemCtrl>("~/PvpRecordItem", "m_InprogressText", "比赛中")),
            "m_WrapContent", WrapList(Pg + "PvpRecordPage/Records"));
        Go(Pg + "PvpRecordPage/Back", Return.Return);

        // The split bundle's download: download, cancel while it runs, done; the page's close cancels too.
        var download = Page<DownloadSplitBundlesPage>("DownloadSplitBundlesPage", "m_DecompressingTips", "正在解压...");
        Set(download, "m_ButtonDownload", Tap(D + "Download", download, "OnButtonDownload").gameObject, "m_ButtonCancel", Tap(D + "Cancel", download, "OnButtonCancel").gameObject,
            "m_ButtonComplete", Tap(D + "Complete", download, "OnButtonCancel").gameObject);
        Tap(D + "Close", download, "OnButtonCancel");
    }

    // The endless manager's prefab: the level splits (up to level 1 one level, from level 2 one of two at
    // random); a transition between levels (its animation event swaps them); the props' buffs.
    static void EndlessLevels()
    {
        var levels = new[] { "Normal_1", "Normal_2", "Hard_0" }.Select(l => new IndirectReference { m_Name = "Levels/" + l + ".prefab" }).ToList();
        var splits = new List<SceneManagerInfinite.LevelSplit>
        {
            new SceneManagerInfinite.LevelSplit { Start = 0, End = 1, Candidates = levels.Take(1).ToList() },
            new SceneManagerInfinite.LevelSplit { Start = 2, End = -1, Candidates = levels.Skip(1).ToList(), Weights = new List<float> { 1f, 1f } },
        };
        Set(C<SceneManagerInfinite>(B + "SceneManagerInfinite"), "m_LevelSplits", splits, "m_TransitionEffect", Transition(B));
        C<PropBuffItemUser>(B + "SceneManagerInfinite");
    }

    // MainGame's endless summary, with the rank change.
    static void EndlessGame()
    {
        const string S = HUD + "SummaryInfinite/";
        var summary = Fill(C<SummaryUIInfinite>(Hidden(S.TrimEnd('/')), "m_Points", C<NumberEffect>(Labelled(S + "Score"), "m_AnimateOnStart", true),
            "m_Coins", C<NumberEffect>(Labelled(S + "Coins"), "m_AnimateOnStart", true), "m_WaitingPage", Waiting(S + "Waiting"), "m_ErrorUI", Error(S + "Error"),
            "m_Prop", C<UIGrid>(S + "Rewards").gameObject, "m_RewardItem", RewardItem(), "m_RewardInfoPage", C<ReWardPropInfo>(Hidden(S + "RewardInfo")), "m_ShakeTarget", S.TrimEnd('/'),
            "m_RankChangeGo", S + "RankChange", "m_RankIncCtrl", RankingItem(S + "RankChange/Me"), "m_RankDecCtrl", RankingItem(S + "RankChange/Overtaken"), "m_RankIncNum", Lbl(S + "RankChange/Risen")));
        Btn(S + "OK", summary, "OnClick");
        Lbl(S + "OK/Label", "OK");
        Btn(S + "RankChange", summary, "OnRankChangeBlockClicked");
        Set(C<ControlUIManager>(HUD.TrimEnd('/')), "summaryUIInfinite", summary);
    }
}
