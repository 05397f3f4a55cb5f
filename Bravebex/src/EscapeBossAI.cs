/*
 * A boss that flees instead of vanishing. Killing it or playing its countdown speech switches it
 * to escaping. It then slides right at m_EscapeSpeed and leaves the world after m_EscapeTime
 * seconds.
 */
using UnityEngine;

public class EscapeBossAI : BossAI {

    public float m_EscapeSpeed = 1;
    public float m_EscapeTime = 3;
    float m_EscapeStartTime;
    bool m_bEscaping;

    override protected void OnAwake()
    {
        base.OnAwake();
    }

    override protected void OnStart()
    {
        m_bEscaping = false;
        if (this.m_MainBody != null)
        {
            m_MainBody.SetActive(true);
        }

        // Resets the animator speed, since the countdown path doubles it.
        animator.speed = 1.0f;

        base.OnStart();
    }
    override protected void OnMove()
    {
        if (m_bEscaping)
        {
            fastbody.position += new Vector2(m_EscapeSpeed * Time.deltaTime, 0);
        }
        else
        {
            base.OnMove();
        }
    }

    override protected bool IsOutOfWorld()
    {
        if (m_bEscaping)
        {
            // While escaping, the timer alone decides removal and the base check is skipped.
            return Time.time - m_EscapeStartTime > this.m_EscapeTime;
        }

        return base.IsOutOfWorld();
    }

    override protected bool OnDie(BaseAttack attack)
    {
        m_bEscaping = true;
        m_EscapeStartTime = Time.time;
        return base.OnDie(attack);
    }

    override protected void OnCountDownSpeechPlayed()
    {
        // This guard stops a boss that is already escaping, for example after dying, from
        // restarting its timer or ending the level again.
        if (!m_bEscaping)
        {
            m_bEscaping = true;
            m_EscapeStartTime = Time.time;
            SceneManager.Instance.NewBackgroundSound(null, 0);
            UIInterface.Instance.HideMobBlood(this);
            animator.speed = 2.0f;

            this.OnDieEndLevel();
        }

        base.OnCountDownSpeechPlayed();
    }
}
