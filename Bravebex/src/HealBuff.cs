/*
 * Heals the SkillCaster on the buff pool's object by a flat amount and by a percentage of max
 * life, each on its own interval. It applies one of each as soon as it starts, and caps life at
 * LifeMax after every heal.
 */
using UnityEngine;

public class HealBuff : BaseBuff
{
    public float m_HealAmount = 10;
    public float m_HealAmountInterval = 1;

    public float m_HealPercent = 2;
    public float m_HealPercentInterval = 1;
    private float m_LastHealAmountTime = 0;
    private float m_LastHealPercentTime = 0;

    private SkillCaster m_Caster;

    protected override void OnStart()
    {
        // The caster is looked up on the BuffPool's object, so that object needs a SkillCaster.
        m_Caster = m_BuffPool.GetComponent<SkillCaster>();

        HealAmount();
        HealPercent();

        m_LastHealAmountTime = Time.time;
        m_LastHealPercentTime = Time.time;

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        // Strict comparison: with an interval of 1, the next heal comes on the first frame more
        // than one second after the last.
        if(Time.time - m_LastHealAmountTime > m_HealAmountInterval)
        {
            HealAmount();
            m_LastHealAmountTime = Time.time;
        }
        if(Time.time - m_LastHealPercentTime > m_HealPercentInterval)
        {
            HealPercent();
            m_LastHealPercentTime = Time.time;
        }

        base.OnUpdate();
    }

    void HealAmount()
    {
        m_Caster.m_BattleData.LifeCur += m_HealAmount;
        m_Caster.m_BattleData.LifeCur = Mathf.Min(m_Caster.m_BattleData.LifeCur, m_Caster.m_BattleData.LifeMax);
    }

    void HealPercent()
    {
        // m_HealPercent is a percentage: 2 with a LifeMax of 500 adds 10 life.
        m_Caster.m_BattleData.LifeCur += m_HealPercent * 0.01f * m_Caster.m_BattleData.LifeMax;
        m_Caster.m_BattleData.LifeCur = Mathf.Min(m_Caster.m_BattleData.LifeCur, m_Caster.m_BattleData.LifeMax);
    }
}
