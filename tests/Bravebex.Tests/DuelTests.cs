using System.Linq;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;
using UnityEngine;
using Xunit;
using static HostRun;

// The two battle scenes that are opened on their own, by name, as the host's `load` command opens
// them: the PK duel, fought round by round to its end, and the controls test, whose HUD buttons
// TestMainControl binds to the hero.
public class DuelTests
{
    const string Hud = "UI Game/HUD/", Prompts = Hud + "Prompts/";

    static SceneManagerPvP LoadDuel()
    {
        Load("PK");
        var duel = (SceneManagerPvP)SceneManager.Instance;
        // The entry story runs the knight in and brings the opponent, then the round begins.
        Assert.True(BattleFlowTests.Play(() => HostCharacter.Instance != null && HostCharacter.Instance.stateMachine.m_Enable && PKBossAIMO.Instance != null, 10));
        return duel;
    }

    // The opponent's charge is parried into a duel that the HUD's sweep presses take part in, damage
    // falls by the game's rules, a fallen knight brings in the next against the opponent as it was
    // left, and the duel is fought with the buttons to its win or loss.
    [Fact]
    public void TheDuelIsFoughtRoundByRoundToItsEnd()
    {
        var duel = LoadDuel();
        var first = HostCharacter.Instance;
        Assert.True(BattleFlowTests.Play(() => duel.IsInDuelMode(), 20, "Right/Sweep"));
        Assert.True(BattleFlowTests.Play(() => !duel.IsInDuelMode(), 10, "Right/Sweep"));
        Assert.True(PKBossAIMO.Instance.m_BattleData.LifeCur < 10000f);

        first.m_BattleData.LifeCur = 1f; // the knight's next wound is its last
        Assert.True(BattleFlowTests.Play(() => HostCharacter.Instance != first && HostCharacter.Instance.stateMachine.m_Enable, 30, "Right/Sweep"));
        Assert.Equal("2", Text(Prompts + "Round/Number"));
        Assert.True(Shown(Prompts + "LoseRound"));
        Assert.Equal(new[] { 1000f, 0f }, duel.leftKnights.Select(k => k.blood));
        int left = duel.rightKnights[0].knight.LifeCur;
        Assert.True(left < 10000 && PKBossAIMO.Instance.m_BattleData.LifeCur <= left, "the opponent comes back with the life it had");
        BattleFlowTests.Play(() => false, 3, "Right/Sweep");
        Assert.Equal(PKBossAIMO.Instance.m_BattleData.LifeCur / 10000f, Program.Find(Hud + "OpponentBlood/Container/Slider").GetComponent<UISlider>().value, 2);
        Assert.Equal(PKBossAIMO.Instance.m_BloodBarParams.Name, Text(Hud + "OpponentBlood/Container/Name"));

        Assert.True(BattleFlowTests.Play(() => Shown(Prompts + "Lose") || Shown(Prompts + "Win"), 120, "Right/Sweep"));
        var beaten = Shown(Prompts + "Lose") ? duel.leftKnights : duel.rightKnights;
        Assert.All(beaten, k => Assert.Equal(0f, k.blood));
        Assert.NotEqual(Shown(Prompts + "Lose"), Shown(Prompts + "Win"));
    }

    // Left alone, the knight fights on its own in the round (here one that does not fall); a round
    // won keeps it with the life it has and brings in the opponent's next knight at full life; the
    // last one beaten, the duel is won.
    [Fact]
    public void ARoundWonBringsInTheOpponentsNextKnightAndTheLastOneWinsTheDuel()
    {
        var duel = LoadDuel();
        var knight = HostCharacter.Instance;
        knight.m_BattleData.LifeMax = knight.m_BattleData.LifeCur = 100000f;
        Assert.True(BattleFlowTests.Play(() => Text(Prompts + "Round/Number") == "2" && PKBossAIMO.Instance != null && knight.stateMachine.m_Enable, 150));
        Assert.True(Shown(Prompts + "WinRound"));
        Assert.Same(knight, HostCharacter.Instance);
        Assert.Equal(knight.m_BattleData.LifeCur, duel.leftKnights[0].blood);
        Assert.Equal(new[] { 10000f, 0f }, duel.rightKnights.Select(k => k.blood));
        Assert.Equal(10000, duel.rightKnights[0].knight.LifeCur);

        Assert.True(BattleFlowTests.Play(() => Shown(Prompts + "Win"), 150));
        Assert.Equal("胜利", Text(Prompts + "Win"));
        Assert.False(Shown(Prompts + "Lose"));
    }

    // Each HUD button does what TestMainControl binds it to: jump lifts the hero, sweep, jet and
    // special cast their skills, and sprint goes off only on full power, which it uses up.
    [Fact]
    public void TheControlsTestsButtonsMoveAndAttackTheHero()
    {
        Load("TestMainControl");
        Assert.True(BattleFlowTests.Play(() => CharacterController2D.Instance != null && SceneManager.Instance.IsEntranceCompleted(), 10));
        var hero = CharacterController2D.Instance;
        float ground = hero.transform.position.y;
        Program.Command("press " + Hud + "Left/Jump");
        Assert.True(BattleFlowTests.Play(() => hero.transform.position.y > ground + 0.5f, 1));
        Assert.True(BattleFlowTests.Play(() => hero.IsGrounded(), 3));

        foreach (var skill in new[] { ("Sweep", SkillType.Sweep), ("Jet", SkillType.Jet), ("Special", SkillType.Special), ("Sprint", SkillType.Sprint) })
        {
            Assert.True(BattleFlowTests.Play(() => hero.GetCurCountDown(SkillType.Jet) == 0f && hero.GetCurCountDown(SkillType.Sprint) == 0f, 5));
            Program.Command("press " + Hud + "Right/" + skill.Item1);
            BattleFlowTests.Play(() => false, 0.1f);
            Assert.True(skill.Item2 == SkillType.Sprint ? hero.GetCurCountDown(skill.Item2) == 0f : hero.GetCurCountDown(skill.Item2) > 0f, skill.Item1);
        }

        BattleFlowTests.Play(() => false, 3f); // the special's whirl runs out first
        hero.m_BattleData.PowerCur = hero.m_BattleData.PowerMax;
        BattleFlowTests.Play(() => false, 0.1f);
        Program.Command("press " + Hud + "Right/Sprint");
        BattleFlowTests.Play(() => false, 0.1f);
        Assert.True(hero.GetCurCountDown(SkillType.Sprint) > 0f);
        Assert.Equal(0f, hero.m_BattleData.PowerCur);

        // A goblin that the special whirls up starts its orbit where it was hit, without a jump sideways.
        System.Func<SimpleAI[]> goblins = () => EngineHost.RootObjects().SelectMany(r => r.GetComponentsInChildren<SimpleAI>()).Where(g => g.gameObject.activeInHierarchy && g.name.StartsWith("Goblin")).ToArray();
        Assert.True(BattleFlowTests.Play(() => hero.GetCurCountDown(SkillType.Special) == 0f && goblins().Any(g => g.transform.position.x - hero.transform.position.x > 0.8f && g.transform.position.x - hero.transform.position.x < 2.4f), 20));
        foreach (var g in goblins()) g.m_BattleData.LifeMax = g.m_BattleData.LifeCur = 100000f; // the hit does not kill it
        var last = goblins().ToDictionary(g => g, g => g.transform.position);
        Assert.True(BattleFlowTests.Play(() =>
        {
            var lifted = goblins().FirstOrDefault(g => last.ContainsKey(g) && g.transform.position.y > last[g].y + 0.1f);
            if (lifted != null) Assert.InRange(lifted.transform.position.x, last[lifted].x - 0.1f, last[lifted].x + 0.1f);
            last = goblins().ToDictionary(g => g, g => g.transform.position);
            return lifted != null;
        }, 3, "Right/Special")); // pressed until it goes off
    }
}
