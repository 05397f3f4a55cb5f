// The two battle scenes that no scene load of the game reaches, each opened on its own (the host's
// `load` command): the PK duel, as its scene holds it (SceneManagerPvP with its prompts, the
// knights' and the opponents' prefabs, the duel HUD, the entry story, the duel's level), and the
// controls test (the fight's hero in a level of goblins, and the HUD whose buttons TestMainControl
// binds to it). Nothing is uploaded from either.
using System.Collections.Generic;
using System.Linq;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;
using static Program;

static partial class Scenes
{
    const string D = "~/Duel/";

    public static void PK()
    {
        Prefabs();
        Entry(false);
        BattlePrefabs();
        Stage<Bravebex.BattleSystem.Controller.DamageCalF1>();
        Obj("RootCamera/Cut");
        DuelHud();
        var prefabs = C<PKKnightVO>("SceneManager", "knightsPrefab", new[] { DuelKnight() }, "bossPrefab", new[] { Opponent() });
        const string P = HUD + "Prompts/";
        C<SceneManagerPvP>("SceneManager", "levelSplits", new SceneManagerPvP.LevelSplit { Candidates = new List<IndirectReference> { Resource("Duel/Level", DuelLevel(prefabs.bossPrefab)) } },
            "m_TransitionEffect", Transition(D), "m_GameBegin", Prompt("Begin", "决斗开始"), "m_GameRound", Prompt("Round", "回合"), "m_roundLabel", Lbl(P + "Round/Number"),
            "winRound", Prompt("WinRound", "本回合胜"), "loseRound", Prompt("LoseRound", "本回合负"), "m_GameWin", Prompt("Win", "胜利"), "m_GameLose", Prompt("Lose", "失败"));
        foreach (var root in new[] { "~/Battle", "~/Duel", "Game", "RootCamera", "UI Game", "SceneManager" }) Serialized(Obj(root));
    }

    // A prompt of the duel (its begin, a round, a round won or lost, the win, the loss), hidden until the duel shows it.
    static GameObject Prompt(string name, string text)
    {
        Lbl(HUD + "Prompts/" + name, text);
        return Off(HUD + "Prompts/" + name);
    }

    // The duel's HUD: the common HUD with the knights' bars and portraits, the time left and the duel sign; PKControlEvent binds its buttons to the knight.
    static void DuelHud()
    {
        var hud = Hud<PKControlUIManager>();
        C<PKControlEvent>(HUD.TrimEnd('/'));
        const string O = HUD + "OpponentBlood/";
        Set(hud, "BloodBar", Bar<PKHostBloodBar>(HUD + "Blood"), "MobBloodBar", C<PKBossBloodBar>(O.TrimEnd('/'), "m_Container", O + "Container", "m_Slider", Slider(O + "Container/Slider"),
            "m_MobName", Lbl(O + "Container/Name"), "m_Transition", C<UISprite>(O + "Container/Transition"), "m_ColorList", new List<Color> { Color.red, Color.yellow }),
            "leftSidePortaits", Portraits("Left"), "rightSidePortaits", Portraits("Right"), "DistanceBar", Off(HUD + "Distance"), "duelButton", Prompt("Duel", "决斗"));
        Set(hud.AngerBar, "thumb", C<UISprite>(HUD + "Anger/Bar/Thumb").transform);
    }

    static PKPortaitControl[] Portraits(string side)
    {
        return Enumerable.Range(0, 3).Select(i => HUD + "Portraits/" + side + i + "/")
            .Select(p => C<PKPortaitControl>(p.TrimEnd('/'), "portait", C<UISprite>(p + "Face"), "mask", Obj(p + "Dead"))).ToArray();
    }

    // A skill in its caster's hierarchy (under a switched-off "Skills"): its value object, with the
    // animator trigger that plays it and the steps of its combo, and its attack; given back to the
    // pool after its time, if it has one.
    static GameObject Attack<TValue, TAttack>(string caster, string name, float life, string trigger, Bounds area, float ratio, int combos, params object[] fields) where TValue : SkillAttackVO where TAttack : SkillAttackMO
    {
        Off(caster + "/Skills");
        string path = caster + "/Skills/" + name;
        C<Poolable>(path, "m_AutoDestroy", life > 0f, "m_AutoDestroyTime", life);
        var vo = C<TValue>(path, "m_AnimationTrigger", trigger, "m_AttackArea", area, "m_RatioDamage", ratio, "m_BaseDamage", 0f, "m_ShowDamageText", true);
        if (vo is SweepAttackVO) Set(vo, "m_HitOnce", true, "m_ComboParams", Enumerable.Range(0, combos).Select(i => new SweepAttackVO.ComboParam { DamageCoef = 1f + 0.25f * i }).ToList());
        Set(vo, fields);
        C<TAttack>(path);
        return Obj(path);
    }

    // A fighter of the duel: its body on its layer, its buffs, its wound, and its model, whose
    // animator's clip events go to the fighter (through the duel's reflector).
    static void Fighter(string path, int layer, RuntimeAnimatorController controller)
    {
        Model(path + "/Model", controller, false);
        C<PKAnimatorEventReflector>(path + "/Model");
        Obj(path).layer = layer;
        C<FastBody>(path, "localbounds", new Bounds(new Vector3(0f, 0.75f), new Vector3(0.8f, 1.5f)), "isKinematic", layer == PlayerLayer);
        C<BuffPool>(path, "m_InitialBuff", new List<BaseBuff>());
        C<WoundBlood>(path, "m_ColorCurve", new Gradient());
    }

    // The knight of the duel (the player's): its skills by id (sweep, jet, dash, break, special,
    // parry, duel, crash, separate), each played by a state of its model that sends the attack,
    // combo check, damage and repel events; the thorn in front and the break area.
    static HostCharacter DuelKnight()
    {
        const string K = D + "Knight";
        var front = new Bounds(new Vector3(3f, 0.8f), new Vector3(6f, 2f)); // as far as the opponent can stand
        var combo = new List<RuntimeAnimatorController.State> { St("Empty", 1f, true, null, 1), St("Duel", 0.5f, true, null, 1, Ev("OnAttack", 0.05f, 6), Ev("OnDamage", 0.25f, 6), Ev("OnComboCheck", 0.45f)) };
        var transitions = new List<string> { "*->Dead:Dead", "Entrance->Run:Respawn", "Run->Jump:Jump", "Jump->DoubleJump:DoubleJump", "Jump->Run:end,Grounded", "DoubleJump->Run:end,Grounded",
            "*->Empty:GetAttack", "*->Empty:DoEmpty", "Empty->Duel:DuelAttack", "Duel->Empty:BreakDuel", "Empty->Sweep1:SweepAttack", "Empty->Break1:BreakAttack" };
        foreach (var c in new[] { "Sweep", "Break" })
            for (int i = 1; i <= 3; i++)
            {
                combo.Add(St(c + i, 0.35f, false, null, 1, Ev("OnAttack", 0.05f, c == "Sweep" ? 0 : 3), Ev("OnComboCheck", 0.3f)));
                transitions.Add(c + i + "->Empty:AttackEnd>0"); // the combo's end, else its next step (from the last, the first again)
                transitions.Add(c + i + "->" + c + (i % 3 + 1) + ":end");
            }
        var moves = new[] { St("Entrance", 1f, true), St("Run", 0.6f, true, "move"), St("Jump", 0.5f), St("DoubleJump", 0.5f), St("Dead", 1f) }.ToList();
        foreach (var s in new[] { ("Jet", 1, "JetAttack"), ("Dash", 2, "DashAttack"), ("Wave", 4, "WaveAttack"), ("Parry", 5, "ParryAttack"), ("Separate", 8, "SeparateDuel") })
        {
            var events = new List<AnimationEvent> { Ev("OnAttack", 0.05f, s.Item2) };
            if (s.Item2 >= 5) events.Add(Ev("OnDamage", 0.2f, s.Item2)); // the parry and the separation hurt the knight they hold
            if (s.Item2 == 8) events.Add(Ev("OnDoRepel", 0.3f, 8)); // and the separation pushes it away
            moves.Add(St(s.Item1, 0.5f, false, null, 0, events.ToArray()));
            transitions.Add("*->" + s.Item1 + ":" + s.Item3);
            transitions.Add(s.Item1 + "->Run:end");
        }
        Fighter(K, PlayerLayer, Controller(moves.Concat(combo).ToArray(), transitions.ToArray()));
        C<UnscaleTime>(K);
        C<ThornAttackVO>(K + "/Thorn", "m_AttackArea", new Bounds(new Vector3(0.6f, 0.75f), new Vector3(1.2f, 1.5f)), "m_BaseDamage", 1f, "m_RatioDamage", 0.05f, "m_ShowDamageText", true);
        C<ThornAttackMO>(K + "/Thorn", "modelRoot", Obj(K + "/Model").transform);
        C<BreakParryTrigger>(K + "/BreakTrigger", "m_LocalBounds", new Bounds(new Vector3(1.5f, 0.75f), new Vector3(2f, 1.5f)));
        var curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        var skills = new List<GameObject>
        {
            Attack<SweepAttackVO, SweepAttackMO>(K, "Sweep", 0.3f, "SweepAttack", front, 1f, 3),
            Attack<SmallJetAttackVO, SmallJetAttackMO>(K, "Jet", 0f, "JetAttack", front, 1.5f, 1, "m_MoveSpeedCurve", curve),
            Attack<BigJetAttackVO, BigJetAttackMO>(K, "Dash", 0f, "DashAttack", front, 1f, 1, "m_DurationTime", 1f, "m_HitOnce", false, "m_DamageInterval", 0.3f),
            Attack<BreakAttackVO, BreakAttackMO>(K, "Break", 0.5f, "BreakAttack", front, 2f, 3),
            Attack<WaveAttackVO, WaveAttackMO>(K, "Wave", 0f, "WaveAttack", new Bounds(Vector3.zero, Vector3.one), 1.5f, 1,
                "m_InitialSpeedMin", new Vector2(6f, 0f), "m_InitialSpeedMax", new Vector2(7f, 1f), "m_AttrackForce", 8f),
            Attack<ParryAttackVO, ParryAttackMO>(K, "Parry", 0f, "ParryAttack", front, 2f, 1),
            Attack<DuelAttackVO, DuelAttackMO>(K, "Duel", 0.5f, "DuelAttack", new Bounds(new Vector3(1.5f, 0.8f), new Vector3(3f, 2f)), 1f, 1, "m_FollowCaster", true, "randomRot0", new Vector3[0], "randomRot1", new Vector3[0]),
            Attack<CrashAttackVO, CrashAttackMO>(K, "Crash", 0f, "CrashAttack", front, 1f, 1),
            Attack<ParryAttackVO, SeparateDuelAttackMO>(K, "Separate", 0f, "SeparateDuel", front, 1f, 1),
        };
        var jumpCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.2f));
        C<HostCharacterVO>(K, "m_Skills", skills, "m_CoolDown", new[] { 0.3f, 3f, 1f, 1f, 8f, 0f, 0f, 0f, 0f }.Select(t => new Vector2(t, 0f)).ToList(), "m_FaceDirection", FaceDirection.Right,
            "m_ShowDamageText", true, "m_JumpCurve", jumpCurve, "m_SecondJumpCurve", jumpCurve, "m_SpawnPos", new Vector3(3f, Road + 0.5f, 0f), "m_TrailEffect", Obj(K + "/Trail"),
            "m_ZapEffect", Off(K + "/Zap"), "m_DashCameraAnim", DashCamera(), "m_JumpEffect", C<Poolable>(B + "Effect"), "m_JumpOnGroundEffect", C<Poolable>(B + "Effect"),
            "m_SecondJumpEffect", C<Poolable>(B + "Effect"));
        Obj(K).transform.position = new Vector3(3f, Road + 0.5f, 0f);
        return C<HostCharacter>(K, "m_TargetLayer", (LayerMask)(1 << EnemyLayer), "m_GroundCheck", Obj(K + "/GroundCheck").transform,
            "m_BattleData", new BattleData { LifeMax = 1000f, LifeCur = 1000f, BaseAttack = 150f });
    }

    // The opposing knight: its charge (the crash that a parry turns into a duel), its sweep, its
    // duel attack, each played by a state of its model.
    static PKBossAIMO Opponent()
    {
        const string O = D + "Opponent";
        Fighter(O, EnemyLayer, Controller(new[]
        {
            St("Entrance", 1f, true), St("Run", 0.8f, true), St("Crash", 1f, true), St("Poke", 0.5f), St("Attack", 0.8f, false, null, 0, Ev("OnAttack", 0.2f), Ev("OnAttack", 0.4f), Ev("OnAttack", 0.6f)), St("Separate", 0.5f),
            St("Duel", 0.6f, true, null, 0, Ev("OnDamage", 0.3f)), St("GetAttack", 0.3f), St("Die", 1f),
        }, "*->Die:Die", "Entrance->Run:Respawn", "*->Crash:CrashAttack", "*->Poke:CrashPoke", "Poke->Run:end", "*->Attack:Attack1", "Attack->Run:end", "*->Separate:Separate",
           "Separate->Run:end", "*->Duel:DuelAttack", "Duel->Run:EndDuelAttack", "*->GetAttack:GetAttack", "GetAttack->Run:end"));
        C<Poolable>(O, "m_Priority", Poolable.Priority.Enemy);
        C<DustEffect>(O + "/Dust");
        var crash = Attack<CrashAttackVO, CrashAttackMO>(O, "Crash", 0f, "CrashAttack", new Bounds(new Vector3(-0.6f, 0.75f), new Vector3(1.2f, 1.5f)), 1f, 1, "m_PokeEffect", Off(O + "/Skills/Crash/Poke"));
        C<CrashAttackMO>(O + "/Skills/Crash", "modelRoot", Obj(O + "/Model").transform);
        var back = new Bounds(new Vector3(-1f, 0.75f), new Vector3(2f, 1.5f));
        C<PKBossAIVO>(O, "m_Skills", new List<GameObject> { crash }, "m_CoolDown", new List<Vector2> { new Vector2(6f, 0f) }, "m_ShowDamageText", true, "m_ImmuneAttacks", new List<SkillAttackMO>(),
            "m_DuelAttack", Attack<DuelAttackVO, DuelAttackMO>(O, "Duel", 0f, "DuelAttack", new Bounds(new Vector3(-1.5f, 0.75f), new Vector3(3f, 1.5f)), 1f, 1, "m_CanbeBreakAttack", false,
                "m_FollowCaster", true, "randomRot0", new Vector3[0], "randomRot1", new Vector3[0]));
        var opponent = C<PKBossAIMO>(O, "m_TargetLayer", (LayerMask)(1 << PlayerLayer), "m_GroundCheck", Obj(O + "/GroundCheck").transform, "m_DustEffect", C<DustEffect>(O + "/Dust"),
            "m_AutoSweepAttackPrefab", Attack<SweepAttackVO, AutoSweepAttackMO>(O, "Sweep", 0f, "Attack1", back, 1f, 3, "m_CanHitAnger", false),
            "m_BattleData", new BattleData { LifeMax = 10000f, LifeCur = 10000f, BaseAttack = 150f });
        opponent.m_BloodBarParams = new BloodBarParams { Name = "Test", ShowPriority = 10, ColorCount = 1 };
        return opponent;
    }

    // The duel's level: the ground, the background that the entry story moves, and the opponent's
    // wave, which only the entry story brings in (its distance is never reached).
    static GameObject DuelLevel(PKBossAIMO[] opponents)
    {
        const string L = D + "Level";
        C<UISprite>(L + "/Background");
        C<Poolable>(D + "Opponents");
        C<BaseAIMOAnchor>(D + "Opponents/0", "m_BaseAI", opponents).transform.localPosition = new Vector3(14f, Road, 0f);
        C<SceneLayerDistanceBased>(L + "/Content", "m_DistanceCheckPoints", new[] { new SceneLayerDistanceBased.DistanceCheckPoint { Distance = float.MaxValue, Candidates = new[] { C<Poolable>(D + "Opponents") } } });
        var ground = C<SceneLayerRangeBased>(L + "/Ground", "m_Blocks", new[] { C<SceneBlock>(D + "Ground", "m_MinWidth", 10f) });
        // The entry story: the knight runs in with the camera, the opponent comes, the camera stops, the story ends.
        Model(D + "EntryStory", Controller(new[] { St("Entry", 3f, false, null, 0, Ev("StartSimulateMoving", 0.1f), Ev("ShowBossRespawnAnimation", 0.3f),
            Ev("StopCameraAnimation", 0.1f), Ev("EndStory", 2.5f)), St("End", 1f) }, "Entry->End:EndStory"), false);
        var story = C<PKDefaultEntryStory>(D + "EntryStory", "m_Sequences", new List<Story.Sequence>(), "m_Buffs", new List<BaseBuff>(), "m_CameraOffsetDistance", -2f);
        C<SceneLevel>(L, "DistanceLength", 1000f, "LevelEndDistance", 1000f, "RoadHeight", Road, "m_GroundLayer", ground, "m_EntranceStory", story);
        return Obj(L);
    }

    // The transition between rounds (or an endless run's levels): it swaps the level halfway through its clip.
    static SceneTransition Transition(string root)
    {
        Model(root + "Transition", Controller(new[] { St("Play", 1f, false, null, 0, Ev("Transits", 0.5f)) }), false);
        C<Poolable>(root + "Transition", "m_AutoDestroy", true, "m_AutoDestroyTime", 1.5f);
        return C<SceneTransition>(root + "Transition");
    }

    // The controls test: the fight's hero, as the scene holds its prefab, in a level whose goblins
    // come every ten steps and which never ends; the fight's HUD, whose buttons TestMainControl binds to the hero.
    public static void TestMainControl()
    {
        Prefabs();
        Entry(false);
        BattlePrefabs();
        Stage<DamageCalculator>();
        BattleHud();
        const string L = D + "Training";
        Obj(L + "/Content").transform.localPosition = new Vector3(12f, 0f, 0f);
        C<SceneLayerDistanceBased>(L + "/Content", "m_DistanceCheckPoints", Enumerable.Range(0, 99).Select(i => new SceneLayerDistanceBased.DistanceCheckPoint { Distance = 5f + i * 10f, Candidates = new[] { C<Poolable>(B + "Goblins") } }).ToArray());
        C<SceneLevel>(L, "DistanceLength", 1000f, "LevelEndDistance", float.MaxValue, "RoadHeight", Road, "m_EntranceStory", Story("EntranceStory", 1f),
            "m_GroundLayer", C<SceneLayerRangeBased>(L + "/Ground", "m_Blocks", new[] { C<SceneBlock>(B + "Ground") }));
        Set(C<SceneManagerFinite>("SceneManager"), "m_LevelSequence", new List<IndirectReference> { Resource("Duel/Training", Obj(L)) }, "m_ChestIDList", new List<int>());
        Copy(Knight(), "Hero");
        foreach (var root in new[] { "~/Battle", "~/Duel", "Game", "RootCamera", "UI Game", "SceneManager", "Hero" }) Serialized(Obj(root));
    }
}
