/*
 * While the player is alive, grants the buff m_Buff through the owning BuffPool each time a chosen
 * condition is met. The conditions are every m_KillMobCount kills since start, every m_LifeRatio
 * of life lost, the end of each dash, or every m_TimePeriod seconds. At most m_MaxBuffCount
 * granted buffs exist at once. Each granted buff's despawn callback frees its slot.
 */
using UnityEngine;

public class ProxyBuff : BaseBuff
{
    public enum Mode
    {
        eKillMob,
        eLife,
        eTime,
        eAfterDash,
    }

    public Mode m_Mode;

    public int m_KillMobCount = 50;
    public float m_LifeRatio = 0.1f;
    public float m_TimePeriod = 60;
    public int m_MaxBuffCount = 1;
    public BaseBuff m_Buff;

    float m_LastTime;
    int m_StartKillMobCount;
    int m_NextKillMobCount;
    float m_NextLifeRatio;
    bool m_LastDashingState;
    int m_CurrentBuffCount;
    bool m_LastCharacterAlived;

    protected override void OnStart()
    {
        m_LastTime = Time.time;
        m_StartKillMobCount = SceneManager.Instance.m_SimpleAIDeSpawnCount;
        m_NextKillMobCount = m_KillMobCount;
        m_NextLifeRatio = m_LifeRatio;
        m_LastDashingState = false;
        m_CurrentBuffCount = 0;
        m_LastCharacterAlived = true;

        base.OnStart();
    }

    protected override void OnUpdate()
    {
        bool characterAlived = CharacterController2D.Instance.IsAlived();
        // On the frame the player dies, the life threshold resets, so after revival the first
        // grant again needs one full m_LifeRatio of loss.
        if (m_LastCharacterAlived && !characterAlived)
        {
            m_NextLifeRatio = m_LifeRatio;
        }
        m_LastCharacterAlived = characterAlived;

        if (characterAlived)
        {
            switch (m_Mode)
            {
                case Mode.eKillMob:
                    if (m_KillMobCount>0)
                    {
                        int killMobCount = SceneManager.Instance.m_SimpleAIDeSpawnCount - m_StartKillMobCount;
                        // Catches up several thresholds in one frame. With a step of 50 and 120
                        // kills, it grants at 50 and at 100 and sets the next threshold to 150.
                        // Thresholds still advance when the cap drops a grant.
                        while (m_NextKillMobCount <= killMobCount)
                        {
                            IncrementBuff();
                            m_NextKillMobCount += m_KillMobCount;
                        }
                    }
                    break;

                case Mode.eLife:
                    if (characterAlived)
                    {
                        // Fraction of life lost: LifeCur 25 of LifeMax 100 gives 0.75, so with a
                        // step of 0.1 the thresholds 0.1 to 0.7 fire. Healing never lowers the
                        // threshold.
                        float lifeRatio = 1 - CharacterController2D.Instance.m_BattleData.LifeCur/CharacterController2D.Instance.m_BattleData.LifeMax;
                        while (m_NextLifeRatio <= lifeRatio)
                        {
                            IncrementBuff();
                            m_NextLifeRatio += m_LifeRatio;
                        }
                    }
                    break;

                case Mode.eAfterDash:
                    bool isDashing = CharacterController2D.Instance.IsDashing();
                    // Fires on the falling edge, the first frame after a dash ends.
                    if (!isDashing && m_LastDashingState)
                    {
                        IncrementBuff();
                    }
                    m_LastDashingState = isDashing;
                    break;

                case Mode.eTime:
                    // m_LastTime starts at buff start, so the first grant comes after one full
                    // period.
                    if (Time.time - m_LastTime > m_TimePeriod)
                    {
                        IncrementBuff();
                        m_LastTime = Time.time;
                    }
                    break;
            }
        }

        base.OnUpdate();
    }

    void IncrementBuff()
    {
        if (m_CurrentBuffCount < m_MaxBuffCount)
        {
            // Each grant's source ID is this object's name plus the slot number 1, 2, and so on,
            // so a new grant does not replace the grants below it.
            m_BuffPool.NewBuff(m_Buff, gameObject.name+(m_CurrentBuffCount+1).ToString()).m_OnBuffDeSpawn = DecrementBuff;
            m_CurrentBuffCount ++;
        }
    }

    void DecrementBuff()
    {
        // Floored at zero, so an extra despawn callback cannot drive the count negative.
        m_CurrentBuffCount = Mathf.Max(0, m_CurrentBuffCount - 1);
    }
}
