// The fight's prefabs, as the game's prefabs hold them (kept under "~/Battle", never woken): the
// knight and its skills, the pet, the two kinds of enemy and the boss with their attacks, the coin,
// the coin and potion props, the chest, the levels. Art is left out; bodies are boxes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Program;

static partial class Scenes
{
    /// <summary>
    /// BattlePrefabs builds the shared pieces first (the effect, the buffs, the coin, the props,
    /// the chest). Each enemy's drops name the "Coin" path, the boss names the "Chest" path, and
    /// the anchors below take the enemies and props made here.
    /// </summary>
    static void BattlePrefabs()
    {
        // With the default life of 0.5 s, this is the Poolable that Knight hands out as its jump,
        // landing and second-jump effect.
        Effect("Effect");
        // Knight gives this buff to its BuffPool as the initial buff.
        C<AirAttackBuff>(B + "AirAttackBuff", "m_IsInfinite", true);
        C<InvincibleBuff>(B + "InvincibleBuff");
        C<MagnetBuff>(B + "MagnetBuff");
        // This score of 10 is per dropped coin, and the SimpleCoinManager reserves 16 of these
        // coins.
        C<SimpleCoin>(B + "Coin", "m_Params", new SimpleCoin.Params { score = 10 });
        C<MeshFilter>(B + "Coin").sharedMesh = new Mesh();
        C<MeshRenderer>(B + "Coin").sharedMaterial = new Material(new Shader());
        // The pairs after the name go on to the component: score 20, coin value 10, and the text
        // shown on pick-up.
        Prop<CoinProp>("CoinProp", "m_ScoreValue", 20, "m_CoinValue", 10, "m_ShowBuffText", "金币+10");
        Prop<HealthPotProp>("HealthPot", "m_ShowBuffText", "生命恢复");
        // The chest is a pooled effect with a 5 s life, and the next line gives it a SoulEffect,
        // which the boss takes as its chest effect.
        Effect("Chest", 5f);
        C<SoulEffect>(B + "Chest");
        // Width and height size both the body box and the melee box. The goblin is 0.8 wide and
        // 1.2 tall, the bat is 0.6 square and is held at height 1.2, and the boss is 1.4 by 2.
        var goblin = Enemy<SimpleAI>("Goblin", 0.8f, 1.2f);
        var bat = Enemy<SimpleAI>("Bat", 0.6f, 0.6f, "m_FlyMode", BaseAI.FlyMode.eFixedHeight, "m_FlyingHeight", 1.2f);
        var boss = Enemy<BossAI>("Boss", 1.4f, 2f, "m_BodyParts", new List<GameObject>(), "m_DustParts", new List<DustEffect>(), "m_SpecialSkills", new List<SpecialAI.SpecialSkillCastOrder>(),
            "m_HitDropData", new List<SpecialAI.HitDropData>(), "m_ChestEffect", C<SoulEffect>(B + "Chest"));
        boss.m_BloodBarParams = new BloodBarParams { ShowPriority = 10, Name = "Boss", ShowPosition = 10f }; // its bar shows as it comes into view
        // Each piece root is made poolable so that Level can name it as a distance check point's
        // candidate.
        foreach (var piece in new[] { "Goblins", "Coins", "Bats", "Potion", "BossWave" }) C<Poolable>(B + piece);
        // Anchor index 1 sits 1.5 along x from index 0, so the two goblins stand apart.
        Anchor("Goblins", 0, goblin); Anchor("Goblins", 1, goblin, null, 1.5f);
        // The three coins stand at x 0, 0.8 and 1.6.
        for (int i = 0; i < 3; i++) Anchor("Coins", i, null, C<CoinProp>(B + "CoinProp"), i * 0.8f);
        Anchor("Bats", 0, bat); Anchor("Bats", 1, bat, null, 1.5f);
        Anchor("Potion", 0, null, C<HealthPotProp>(B + "HealthPot"));
        Anchor("BossWave", 0, boss);
        // This is the single block that each level's ground layer is built from.
        C<SceneBlock>(B + "Ground", "m_MinWidth", 10f);
    }

    // A prop that moves with the ground until a picker takes it.
    static T Prop<T>(string name, params object[] fields) where T : BaseProp
    {
        // PropLayer is layer 10. The knight's PropPicker masks exactly this layer (1 << 10 =
        // 1024).
        Obj(B + name).layer = PropLayer;
        // The box is 0.5 square and centred on the pivot. It is kinematic, so physics doesn't move
        // it.
        C<FastBody>(B + name, "localbounds", new Bounds(Vector3.zero, new Vector3(0.5f, 0.5f)), "isKinematic", true);
        return C<T>(B + name, fields);
    }

    // A skill in its caster's hierarchy (under a switched-off "Skills"): an attack that is cast at
    // the caster and gives itself back to the pool after its time.
    static T Skill<T>(string caster, string name, float life, Bounds area, float ratio, int combos, params object[] fields) where T : SweepAttack
    {
        Off(caster + "/Skills");
        string path = caster + "/Skills/" + name;
        // After life seconds the skill object returns to the pool.
        C<Poolable>(path, "m_AutoDestroy", true, "m_AutoDestroyTime", life);
        // Each combo step adds 0.25 to the damage coefficient. With three combos this gives 1,
        // 1.25 and 1.5, all with a push-back of 3 along x.
        var combo = Enumerable.Range(0, combos).Select(i => new SweepAttack.ComboParam { DamageCoef = 1f + 0.25f * i, PushBackSpeed = new Vector2(3f, 0f) }).ToList();
        // Base damage is 0, so a hit's damage rests on the ratio.
        var attack = C<T>(path, "m_AttackArea", area, "m_RatioDamage", ratio, "m_BaseDamage", 0f, "m_ComboParams", combo, "m_HitOnce", true, "m_ShowDamageText", true);
        // The caller's pairs are set after the defaults, so they win. The dash, for example, turns
        // m_HitOnce back to false.
        Set(attack, fields);
        return attack;
    }

    static GameObject Knight()
    {
        const string K = B + "Knight";
        // Layer 0 holds movement. Layer 1 holds attacks, with Empty as its idle state. The
        // OnAttack int parameter (0 for Attack1–3, then 1 to 4 for Jet, Dash, Break and Special)
        // follows the order of the skills list below. Attack1 and Attack2 go back to Empty on
        // AttackEnd>0 or on to the next attack on end, while Attack3 only returns to Empty.
        var knightModel = Controller(new[]
        {
            St("Run", 0.6f, true, "Move", 0, Ev("OnSound", 0.1f, 0, 0f, "run")),
            St("Entrance", 1f), St("Jump", 0.5f), St("DoubleJump", 0.5f), St("Dead", 1f, false, "Dead"),
            St("Empty", 1f, true, null, 1),
            St("Attack1", 0.35f, false, "Attack", 1, Ev("OnAttack", 0.05f, 0), Ev("OnComboCheck", 0.3f, 0)),
            St("Attack2", 0.35f, false, "Attack", 1, Ev("OnAttack", 0.05f, 0), Ev("OnComboCheck", 0.3f, 0)),
            St("Attack3", 0.35f, false, "Attack", 1, Ev("OnAttack", 0.05f, 0), Ev("OnComboCheck", 0.3f, 0)),
            St("Jet", 0.4f, false, "Attack", 1, Ev("OnAttack", 0.05f, 1)),
            St("Dash", 0.4f, false, "Attack", 1, Ev("OnAttack", 0.05f, 2)),
            St("Break", 0.5f, false, "Attack", 1, Ev("OnAttack", 0.05f, 3), Ev("OnComboCheck", 0.4f, 3)),
            St("Special", 0.5f, false, "Attack", 1, Ev("OnAttack", 0.05f, 4)),
        }, "*->Dead:Dead", "*->Entrance:Respawn,Entrance", "*->Run:Respawn,!Entrance", "Entrance->Run:end", "Run->Jump:Jump", "Jump->DoubleJump:DoubleJump",
           "Jump->Run:end,Grounded", "DoubleJump->Run:end,Grounded",
           "Empty->Attack1:Attack", "Attack1->Empty:AttackEnd>0", "Attack1->Attack2:end", "Attack2->Empty:AttackEnd>0", "Attack2->Attack3:end", "Attack3->Empty:end",
           "Empty->Jet:Jet", "Empty->Dash:Dash", "Empty->Break:Break", "Empty->Special:Special", "Jet->Empty:end", "Dash->Empty:end", "Break->Empty:end", "Special->Empty:end");
        Model(K + "/Model", knightModel);
        Obj(K).layer = PlayerLayer;
        // The box is 0.8 by 1.5 and centred at y 0.75, so its bottom sits on the pivot at y 0.
        C<FastBody>(K, "localbounds", new Bounds(new Vector3(0f, 0.75f), new Vector3(0.8f, 1.5f)), "isKinematic", true);
        C<BuffPool>(K, "m_InitialBuff", new List<BaseBuff> { C<AirAttackBuff>(B + "AirAttackBuff") });
        C<UnscaleTime>(K);
        C<LevelControlEffects>(K);
        // The centre offset matches the body box's centre.
        C<PropPicker>(K, "m_PickLayer", (LayerMask)(1 << PropLayer), "m_CenterOffset", new Vector3(0f, 0.75f), "m_MagnetData", new MagnetData());
        // The thorn box spans x 0 to 1.2 in front of the pivot, dealing base 1 plus 5% of the
        // ratio damage.
        C<ThornAttack>(K + "/Thorn", "m_AttackArea", new Bounds(new Vector3(0.6f, 0.75f), new Vector3(1.2f, 1.5f)), "m_BaseDamage", 1f, "m_RatioDamage", 0.05f, "m_ShowDamageText", true);
        // The break trigger's box spans x 0.5 to 2.5.
        C<BreakTrigger>(K + "/BreakTrigger", "m_LocalBounds", new Bounds(new Vector3(1.5f, 0.75f), new Vector3(2f, 1.5f)));
        // The list order matters: the cool downs at the controller pair with it by index, so sweep
        // is 0.3 s, jet 3 s, dash 1 s, break 1 s and whirl 8 s.
        var skills = new List<GameObject>
        {
            Skill<SweepAttack>(K, "KnightSweep", 0.3f, new Bounds(new Vector3(1f, 0.8f), new Vector3(2.2f, 2f)), 1f, 3).gameObject,
            Skill<JetAttack>(K, "KnightJet", 1f, new Bounds(new Vector3(1f, 0.8f), new Vector3(2.2f, 2f)), 1.5f, 1, "m_AnimationTrigger", "Jet", "m_MoveSpeedCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)),
                "m_MagnetBuff", C<MagnetBuff>(B + "MagnetBuff")).gameObject,
            Skill<DashAttack>(K, "KnightDash", 10f, new Bounds(new Vector3(1f, 0.8f), new Vector3(2.5f, 2f)), 1f, 1, "m_AnimationTrigger", "Dash", "m_InvincibleBuff", C<InvincibleBuff>(B + "InvincibleBuff"),
                "m_MagnetBuff", C<MagnetBuff>(B + "MagnetBuff"), "m_DamageInterval", 0.3f, "m_HitOnce", false).gameObject,
            Skill<BreakAttack>(K, "KnightBreak", 0.5f, new Bounds(new Vector3(1f, 0.8f), new Vector3(2.2f, 2f)), 2f, 1, "m_AnimationTrigger", "Break").gameObject,
            Skill<WhirlAttack>(K, "KnightWhirl", 2.5f, new Bounds(new Vector3(1f, 0.8f), new Vector3(3f, 3f)), 1f, 1, "m_AnimationTrigger", "Special", "m_LaunchSpeedCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)),
                "m_MoveSpeedCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0))).gameObject,
        };
        // The knight spawns at y Road + 0.5 = 1.5, and the dead line's y is Road − 3 = −2.
        C<CharacterController2D>(K, "m_Skills", skills, "m_CoolDown", new List<Vector2> { new Vector2(0.3f, 0f), new Vector2(3f, 0f), new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(8f, 0f) },
            "m_JumpCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.2f)), "m_SecondJumpCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.2f)),
            "m_SpawnPos", new Vector3(3f, Road + 0.5f, 0f), "m_DeadLine", new Vector2(-20f, Road - 3f), "m_TrailEffect", K + "/Trail", "m_ZapEffect", Off(K + "/Zap"),
            "m_DashCameraAnim", DashCamera(), "m_JumpEffect", C<Poolable>(B + "Effect"), "m_JumpOnGroundEffect", C<Poolable>(B + "Effect"), "m_SecondJumpEffect", C<Poolable>(B + "Effect"),
            "m_TargetLayer", (LayerMask)(1 << EnemyLayer), "m_GroundCheck", Obj(K + "/GroundCheck").transform, "m_FaceDirection", FaceDirection.Right,
            "m_BattleData", new BattleData { LifeMax = 100f, LifeCur = 100f }, "m_ShowDamageText", true);
        return Obj(K);
    }

    // The camera's dash animation: it ends on the "DashEnd" trigger.
    static GameObject DashCamera()
    {
        // No event reflector is added. The Dash state loops until DashEnd moves it to the 0.2 s
        // End state.
        Model(B + "DashCamera", Controller(new[] { St("Dash", 1f, true), St("End", 0.2f) }, "Dash->End:DashEnd"), false);
        return Effect("DashCamera", 5f);
    }

    /// <summary>
    /// The pet has a kinematic body and a controller with empty skill, cool-down and buff lists.
    /// </summary>
    static GameObject Pet()
    {
        const string P = B + "Pet";
        C<FastBody>(P, "isKinematic", true);
        C<PetController2D>(P, "m_Skills", new List<GameObject>(), "m_CoolDown", new List<Vector2>(), "m_InitialBuff", new List<BaseBuff>());
        return Obj(P);
    }

    // An enemy: a box body on the enemy layer, its AI, an animated model, a melee attack, and the power
    // that its kill gives the hero (times the knight's kill ratio).
    static T Enemy<T>(string name, float width, float height, params object[] fields) where T : SimpleAI
    {
        string E = B + name;
        // OnAttack fires 0.3 s into the 0.6 s Attack clip with the default int parameter 0, which
        // is the single hit skill.
        var enemyModel = Controller(new[]
        {
            St("Run", 0.8f, true, "Move"), St("Attack", 0.6f, false, "Attack", 0, Ev("OnAttack", 0.3f)), St("GetAttack", 0.3f, false, "GetPushed"), St("Die", 1f, false, "Die"),
        }, "*->Die:Die", "Run->Attack:Attack", "Run->GetAttack:GetAttack", "Attack->Run:end", "GetAttack->Run:end");
        Model(E + "/Model", new AnimatorOverrideController { runtimeAnimatorController = enemyModel });
        Obj(E).layer = EnemyLayer;
        // The body box's bottom is on the pivot. A goblin's box is centred at y 0.6 and spans x
        // −0.4 to 0.4.
        C<FastBody>(E, "localbounds", new Bounds(new Vector3(0f, height / 2), new Vector3(width, height)));
        C<Poolable>(E, "m_Priority", Poolable.Priority.Enemy);
        // The melee box is centred at x −width/2 − 0.5. For a goblin that is −0.9, spanning −1.5
        // to −0.3 and overlapping its body edge by 0.1.
        var hit = Skill<SweepAttack>(E, name + "Hit", 0.3f, new Bounds(new Vector3(-width / 2 - 0.5f, height / 2), new Vector3(1.2f, height)), 1f, 1, "m_CanHitAnger", false);
        // The shared pairs come first and the caller's fields are appended, so the bat's fly mode
        // and the boss's lists are added to them. Every kill drops 1 to 2 coins at probability
        // 100.
        return C<T>(E, new object[] { "m_TypeName", name, "m_Skills", new List<GameObject> { hit.gameObject }, "m_CoolDown", new List<Vector2> { new Vector2(2f, 0f) },
            "m_TargetLayer", (LayerMask)(1 << PlayerLayer), "m_GroundCheck", Obj(E + "/GroundCheck").transform, "m_MoveSpeed", 0.2f, "m_ShowDamageText", true, "m_CanAttackWhenThorn", true, "m_BattleData", new BattleData { AngleAward = 5f },
            "m_DropProps", new List<BaseAI.DropData> { new BaseAI.DropData { prop = Obj(B + "Coin"), probability = 100, minNum = 1, maxNum = 2 } } }.Concat(fields).ToArray());
    }

    // Where an enemy or a prop stands in a level's piece.
    static void Anchor(string piece, int i, BaseAI ai = null, BaseProp prop = null, float x = 0f)
    {
        // Each slot is the piece's child named by its index, standing on the road height at its x.
        string path = B + piece + "/" + i;
        Obj(path).transform.localPosition = new Vector3(x, Road, 0f);
        // Enemies get an AI anchor. Props get a prop anchor at a fixed height of 0.8 with no
        // random height.
        if (ai != null) C<BaseAIAnchor>(path, "m_BaseAI", ai);
        else C<PropAnchor>(path, "m_Prop", prop, "m_RandomHeight", false, "m_Height", 0.8f);
    }

    // A level: the ground, and the pieces that come at their distances: a wave of goblins, coins, a
    // wave of bats, a potion, the boss (whose death ends the level and may leave a chest).
    static GameObject Level(string name, bool hard)
    {
        string L = B + "Levels/" + name;
        // The content is shifted 12 along x from the level's origin.
        Obj(L + "/Content").transform.localPosition = new Vector3(12f, 0f, 0f);
        // Check points at distances 10, 20, 30, 40 and 50 each bring one piece root: goblins,
        // coins, bats, the potion and the boss wave.
        C<SceneLayerDistanceBased>(L + "/Content", "m_DistanceCheckPoints", new[] { (10f, "Goblins"), (20f, "Coins"), (30f, "Bats"), (40f, "Potion"), (50f, "BossWave") }
            .Select(p => new SceneLayerDistanceBased.DistanceCheckPoint { Distance = p.Item1, Candidates = new[] { C<Poolable>(B + p.Item2) } }).ToArray());
        var ground = C<SceneLayerRangeBased>(L + "/Ground", "m_Blocks", new[] { C<SceneBlock>(B + "Ground") });
        // The level is 150 long and ends at 140. Hard levels run at 1.2 times speed.
        C<SceneLevel>(L, "DistanceLength", 150f, "LevelEndDistance", 140f, "RoadHeight", Road, "m_GroundLayer", ground, "m_SpeedScale", hard ? 1.2f : 1f,
            "m_EntranceStory", Story("EntranceStory", 1f), "m_CanResurgence", true);
        return Obj(L);
    }
}
