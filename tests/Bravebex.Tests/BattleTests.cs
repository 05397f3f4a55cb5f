using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests : System.IDisposable
{
    // The engine is shared with the host's tests: the battle scene goes once the test is done.
    public void Dispose() { Object.DestroyImmediate(GameObject.Find("Scene")); }

    // A battle scene without level art: the level is a bare SceneLevel served as a resource.
    class TestSceneManager : SceneManager
    {
        protected override IndirectReference NextCandidate()
        {
            return new IndirectReference { m_Name = "BattleTestLevel" };
        }
    }

    // Components get their inspector values before their object wakes, as in a scene.
    static SkillCaster NewCaster(string name, float life, float baseAttack, BaseBuff buff)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var pool = go.AddComponent<BuffPool>();
        pool.m_InitialBuff = new List<BaseBuff>();
        if (buff != null)
            pool.m_InitialBuff.Add(buff);
        var caster = go.AddComponent<SkillCaster>();
        caster.m_Skills = new List<GameObject>();
        caster.m_CoolDown = new List<Vector2>();
        caster.m_BattleData = new BattleData { LifeMax = life, LifeCur = life, BaseAttack = baseAttack };
        go.SetActive(true);
        return caster;
    }

    static void SetUpScene()
    {
        var level = new GameObject("BattleTestLevel");
        level.SetActive(false);
        level.AddComponent<SceneLevel>().m_ReservedPoolables = new List<Poolable>();
        EngineHost.RegisterResource("BattleTestLevel", level);

        var scene = new GameObject("Scene");
        scene.SetActive(false);
        scene.AddComponent<TestSceneManager>().m_ChestIDList = new List<int>();
        // No random spread, so the hit is exactly ratio * attacker's attack + base damage.
        scene.AddComponent<DamageCalculator>().m_DamageRandom = 0f;
        scene.SetActive(true);
    }

    static BaseAttack NewAttack(SkillCaster caster)
    {
        var go = new GameObject("Attack");
        go.SetActive(false);
        var attack = go.AddComponent<BaseAttack>();
        attack.m_BaseDamage = 6;
        attack.m_RatioDamage = 2;
        attack.m_CriticalProbability = 0;
        attack.m_Caster = caster;
        return attack;
    }

    [Fact]
    public void AttackTakesTheCalculatedHitPointsAndInvincibleBuffStopsIt()
    {
        SetUpScene();
        var buffPrefab = new GameObject("Invincible");
        buffPrefab.SetActive(false);
        buffPrefab.AddComponent<InvincibleBuff>().m_IsInfinite = true;

        SkillCaster knight = NewCaster("Knight", 100, 15, null);
        SkillCaster mob = NewCaster("Mob", 100, 5, null);
        SkillCaster guarded = NewCaster("GuardedMob", 100, 5, buffPrefab.GetComponent<BaseBuff>());
        BaseAttack attack = NewAttack(knight);
        EngineHost.Step(0.02f);
        EngineHost.Step(0.02f);

        DamageResult hit = mob.OnGetAttack(attack);
        Assert.Equal(2 * 15 + 6, hit.value, 3);
        Assert.Equal(100 - 36, mob.m_BattleData.LifeCur, 3);

        DamageResult stopped = guarded.OnGetAttack(attack);
        Assert.Equal(0, stopped.value);
        Assert.Equal(100, guarded.m_BattleData.LifeCur);
    }
}
