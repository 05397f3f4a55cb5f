// The guides, as the scenes and their prefabs hold them: the stories (a step a line of
// Text/Stories.txt: the story, the control the step waits on, its text), the story managers with
// the controls the stories point at; in MainGame the guided first battle's level (field 101001,
// level Normal_0: its entrance, a brute with a check point before it and the break's trigger);
// in MainUI the trigger of the home page's guide stories with the re-entries that lead to their
// pages and the field guide of 101002; the first scene's CG, which it plays on the first start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Program;

static partial class Scenes
{
    // A story (prefab) whose steps are the lines of Text/Stories.txt under its name: each step's panel
    // holds its text and waits on its control (none: a tap anywhere); a step in battle freezes it.
    static T Guide<T>(string path, bool inBattle, params object[] fields) where T : Story
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        var steps = Text("Text/Stories.txt").text.Split('\n').Select(l => l.Trim().Split('|')).Where(p => p[0] == name).Select((p, i) => new Story.Sequence
        {
            Info = Lbl(path + "/Step" + i, p[2]).gameObject, ButtonTag = new StoryControlItem { name = p[1] }, HightlightTags = new List<StoryControlItem>(), FreezeTime = inBattle
        }).ToList();
        C<Poolable>(path);
        return C<T>(path, new object[] { "m_Sequences", steps, "m_Buffs", new List<BaseBuff>() }.Concat(fields).ToArray());
    }

    static List<StoryManager.Control> Controls(params string[] pathsByName)
    {
        return pathsByName.Select(p => new StoryManager.Control { name = p.Substring(p.LastIndexOf('/') + 1), go = Obj(p) }).ToList();
    }

    // The guided first battle: level Normal_0 opens with the guide's steps; its third wave is a brute
    // (the goblin's strength) that a jet leaves open to a break: a check point before it tells of the
    // jet, the level's trigger tells of the break when it can be made and when the brute falls.
    static void FirstBattleGuide()
    {
        const string L = B + "Levels/Normal_0", S = B + "Stories/";
        Set(C<StoryManager>("Game"), "m_ControlList", Controls(HUD + "Left/Jump", HUD + "Right/Sweep", HUD + "Right/Jet"));
        C<UIWidget>(HUD + "Blood/Container"); // the bar's widget, which an in-game story shows or hides
        Set(C<SceneLevel>(L), "m_EntranceStory", Guide<InGameStory>(S + "FirstBattle", true, "m_FirstDelayTime", 1f));
        var brute = Enemy<SpecialAI>("Brute", 0.8f, 1.6f, "m_TypeName", "Goblin",
            "m_SpecialSkills", new List<SpecialAI.SpecialSkillCastOrder>(), "m_HitDropData", new List<SpecialAI.HitDropData>());
        C<Poolable>(B + "BruteWave");
        Anchor("BruteWave", 0, brute);
        C<SceneLayerDistanceBased>(L + "/Content").m_DistanceCheckPoints[2].Candidates = new[] { C<Poolable>(B + "BruteWave") };
        C<InGameStoryCheckPointTrigger>(L, "m_CheckPoints", new List<InGameStoryCheckPointTrigger.CheckPoint> {
            new InGameStoryCheckPointTrigger.CheckPoint { distance = 32f, story = Guide<InGameStory>(S + "BruteComing", true) } });
        C<InGameStoryEventTrigger>(L, "m_FirstBreakTargetIn", new InGameStoryEventTrigger.EventItem { stroy = Guide<InGameStory>(S + "BreakIn", true) },
            "m_FirstBreakTargetDie", new InGameStoryEventTrigger.EventItem { stroy = Guide<InGameStory>(S + "BreakDie", true) });
    }

    // MainUI: the home page's guide stories (battle, then training: its re-entry leads from the home
    // page to the training page), the field guide of 101002.
    static void GuidePages()
    {
        const string S = "~/Stories/", St = "UI Root/Stories";
        C<StoryManager>(St, "m_StoryCamera", C<Camera>(St + "/Camera"), "m_ControlList", Controls(Pg + "HomePage/BattleFinite", Pg + "HomePage/Training"),
            "m_InputBlockers", new List<GameObject>(), "m_WaitingBlock", C<WaitingBlock>("UI Root/WaitingBlock"));
        C<MainUIStoryEventTrigger>(St, "m_PageManager", PM, "m_StoryList", new List<MainUIStoryEvent>
        {
            HomeGuide(S + "HomeBattle", 1, "HomePage", new MainUIStoryEvent.TriggerConditons { PendingLevelFieldID = 101002 }),
            HomeGuide(S + "TrainingGuide", 2, "TrainingModePage", new MainUIStoryEvent.TriggerConditons { CompleteStorylFieldID = 1 }),
        }, "m_ReEntryList", new List<MainUIStoryReEntry> { Guide<MainUIStoryReEntry>(S + "TrainingReEntry", false, "UIPage", new MainUIStoryEvent.PageItem { name = "TrainingModePage" }) });
        Set(C<BattleFieldCtrl>(BS + "Normal/Chapter/101002"), "m_Story", Guide<MainUIStory>(S + "FieldGuide", false, "m_StoryFieldID", 3));
    }

    // The game's CG (a movie; its art is not shipped): the first scene plays it on the first start.
    const string CG = "CG.mp4";
    static Intro.Item IntroCG()
    {
        C<CGPlayer>("Main/CG", "m_CGName", CG);
        return new Intro.Item { go = Obj("Main/CG"), playOnlyFirstTime = true, showTime = 1f };
    }

    static MainUIStoryEvent HomeGuide(string path, int id, string page, MainUIStoryEvent.TriggerConditons when)
    {
        when.UIPage.name = page;
        when.ControlActive = new StoryControlItem { name = "" };
        return Guide<MainUIStoryEvent>(path, false, "m_StoryFieldID", id, "triggerConditions", when, "completeConditions", new MainUIStoryEvent.CompleteConditons());
    }
}
