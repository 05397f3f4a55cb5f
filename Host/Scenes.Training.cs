// The training modes, as the scenes hold them: in MainUI the mode page (a chapter button for each
// of mode 100004's coin, gem and equipment chapters) and the chapter page with its fields, chances
// and cool-down; in MainGame a timed level for each kind, whose time up ends the run.
using System.Linq;
using UnityEngine;
using static Program;

static partial class Scenes
{
    static readonly (string Kind, string Name)[] s_Trainings = { ("Coin", "金币特训"), ("Gem", "宝石特训"), ("Equip", "装备特训") };

    static void TrainingPages()
    {
        const string TM = Pg + "TrainingModePage/", TC = Pg + "TraningChapterPage/";
        var chapter = Page<TraningChapterPage>("TraningChapterPage", "m_PracticeDetailPage", C<BattleDetailPage>(Pg + "BattleDetailPage"),
            "m_Levels", Enumerable.Range(0, 3).Select(i => TrainingField(TC + "Field" + i)).ToArray(),
            "m_CoolDownFormat", "冷却中 {0}:{1}", "m_ChanceLeftFormat", "今日剩余{0}次", "m_OutOfChanceFormat", "今日次数已用完");
        Go(TC + "Back", RedirectButton.Mode.Return);
        var mode = Page<TrainingModePage>("TrainingModePage", "m_PracticeSelectPage", chapter, "m_CenterCtrls", s_Trainings.Select(t =>
        {
            var ctrl = C<TrainingChapterCtrl>(TM + t.Kind);
            Btn(TM + t.Kind, ctrl, "DoOnClick");
            Lbl(TM + t.Kind + "/Label", t.Name);
            return ctrl;
        }).ToArray());
        Go(TM + "Back", RedirectButton.Mode.Return);
        Set(C<RedirectButton>(Pg + "HomePage/Training"), "m_RedirectTo", mode);
    }

    // A field's button on the chapter page: open, out of chances, or not open.
    static TrainingFieldCtrl TrainingField(string path)
    {
        var item = new System.Func<string, TrainingFieldCtrl.BattleItem>(state => new TrainingFieldCtrl.BattleItem { Go = Off(path + "/" + state), LabelTitle = Lbl(path + "/" + state + "/Title") });
        C<UISprite>(path);
        return C<TrainingFieldCtrl>(path, "m_Button", C<UIButton>(path), "m_Active", item("Active"), "m_InActive", item("InActive"), "m_NoChance", item("NoChance"),
            "m_InActiveTitle", "未开放", "m_UnlockTrainModeTip", "通关{0}后开启", "m_FieldNotOpenedTip", "尚未开放", "m_OutOfChanceToday", "今日次数已用完", "m_CoolDownTip", "冷却中，请稍后再来");
    }

    // The battle root's levels for each training (waves of coins and goblins, one each ten steps, until
    // its count down is up; the HUD's time-up banner ends the run).
    static void TrainingLevels(RootScene root)
    {
        foreach (var t in s_Trainings)
        {
            string name = t.Kind + "_0", L = B + "Levels/" + name;
            var level = Level(name, false);
            C<SceneLayerDistanceBased>(L + "/Content").m_DistanceCheckPoints = Enumerable.Range(1, 99).Select(i => new SceneLayerDistanceBased.DistanceCheckPoint
                { Distance = i * 10f, Candidates = new[] { C<Poolable>(B + (i % 2 == 1 ? "Coins" : "Goblins")) } }).ToArray();
            Set(C<SceneLevel>(L), "DistanceLength", 1000f, "LevelEndDistance", 990f, "m_CountDownTime", 15f);
            Set(root, "m_" + t.Kind + "TrainingLevels", new[] { Resource("Levels/" + name, level) });
        }
    }
}
