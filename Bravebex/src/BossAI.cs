/*
 * Drives a boss that sheds its body parts one by one as its health falls, spawning fragment pieces
 * pushed by the hit that broke each part. Each frame it starts the boss music once on crossing
 * m_BGMPosition, counts itself as spawned once, and toggles its dust effects. On death it clears
 * other enemies, stops the music, ends the level and starts a story as configured, then briefly
 * slows time. The static ActiveBoss points at this boss from OnStart until its death.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossAI : SpecialAI
{
    public List<GameObject> m_BodyParts;
    public List<FragmentTrack> m_BodyFragments;
    public List<DustEffect> m_DustParts;
    public Story m_DieStory = null;
    public float m_DieSlowMotionDuration = 1.0f;
    public float m_DieSlowMotionScale = 0.1f;
    public bool m_DieEndLevel = true;
    public bool m_DieKillAll = true;
    public bool m_DieDisablePoolableAnchor = true;
    public string m_BGMPath = null;
    public float m_BGMVolume = 1.0f;
    public float m_BGMPosition = 15.0f;

    private int m_CurrentPartID = 0;
    private bool m_BGBPlayed = false;
    private bool m_BossSpawnCountUpdated = false;
    static public BossAI ActiveBoss = null;

    protected override void OnAwake()
    {
        // Matches the length of m_BodyFragments to m_BodyParts before base setup, since
        // FragmentBody indexes both lists with the same part index.
        Utilities.ValidateList(ref m_BodyFragments, m_BodyParts.Count, null);
        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // EmitDust indexes m_DustParts by i, so this loop needs at least as many dust entries as
        // body parts.
        for (int i = 0; i < m_BodyParts.Count; ++i)
        {
            m_BodyParts[i].SetActive(true);
            EmitDust(i, false);
        }
        m_CurrentPartID = 0;
        m_BGBPlayed = false;
        m_BossSpawnCountUpdated = false;
        BossAI.ActiveBoss = this;
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if(!m_BGBPlayed)
        {
            // Fires once, in the first frame the boss's x is below m_BGMPosition; the flag is set
            // even without a music path, so the check stops running.
            if(transform.position.x < m_BGMPosition)
            {
                if(!string.IsNullOrEmpty(m_BGMPath))
                {
                    SceneManager.Instance.NewBackgroundSound(m_BGMPath, m_BGMVolume, -1.0f);
                }
                m_BGBPlayed = true;

                //新手教程的第一个boss，其他关卡的第一个boss
                if(IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstMeetBoss"))
                {
                    FirstEventNodeLogger.Ins.DoLog("FirstMeetBoss");
                    IxvaZo.FirstLogData.Ins.setDone("KeyFirstMeetBoss");
                }
            }
        }

        // The spawn is counted on the first update rather than in OnStart.
        if (!m_BossSpawnCountUpdated)
        {
            ++SceneManager.Instance.m_BossAISpawnCount;
            m_BossSpawnCountUpdated = true;
        }

        // Dust plays only while the boss is alive and CanEmitDust allows it; otherwise each dust
        // effect is stopped.
        bool emitDust = CanEmitDust() && IsAlived();
        for (int i = 0; i < m_DustParts.Count; ++i)
        {
            EmitDust(i, emitDust);
        }
    }

    public override DamageResult OnGetAttack(BaseAttack attack)
    {
        DamageResult ret = base.OnGetAttack(attack);
        if (ret)
        {
            FragmentBody(attack);
        }
        return ret;
    }

    protected override bool OnDie(BaseAttack attack)
    {
        if (base.OnDie(attack))
        {
            if(m_DieKillAll)
            {
                SceneManager.Instance.KillAll(attack);
            }

            if(m_DieDisablePoolableAnchor)
            {
                SceneManager.Instance.m_DisablingPoolableAnchorAfterBossDead = true;
            }

            if(m_CanCountDown)
            {
                UIInterface.Instance.HideCountDown();
            }

            SceneManager.Instance.NewBackgroundSound(null, 0, -1.0f);

            // Slow motion starts 0.08 s after death through Invoke rather than at once.
            Invoke("OnDieSlowMotion", 0.08f);

            OnDieEndLevel();

            if (m_DieStory != null)
            {
                StoryManager.Instance.Spawn(m_DieStory);
            }

            ActiveBoss = null;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Effects center on the next intact part; once all parts are gone they center on the main
    /// body, and a boss with no parts uses the base center.
    /// </summary>
    public override Vector3 GetDamageEffectCenter()
    {
        if (m_CurrentPartID < m_BodyParts.Count)
        {
            return m_BodyParts[m_CurrentPartID].transform.position;
        }
        else if(m_BodyParts.Count != 0)
        {
            return m_MainBody.transform.position;
        }
        else
        {
            return base.GetDamageEffectCenter();
        }
    }

    /// <summary>
    /// If the UI already shows a running countdown, its remaining value is adopted; otherwise this
    /// boss's own m_CountDown is shown.
    /// </summary>
    protected override void OnCountDownStart()
    {
        float count = UIInterface.Instance.GetCountDown();
        if (count > 0)
        {
            m_CountDown = count;
        }
        else
        {
            UIInterface.Instance.ShowCountDown(m_CountDown, null);
        }
        base.OnCountDownStart();
    }

    protected override void OnCountDownComplete()
    {
        UIInterface.Instance.HideCountDown();
        base.OnCountDownComplete();
    }

    /// <summary>
    /// Hook for subclasses, called once for each part that breaks off.
    /// </summary>
    protected virtual void OnBodyFragmented(BaseAttack attack)
    {
    }

    protected void EmitDust(int part, bool emit)
    {
        DustEffect dustEffect = m_DustParts[part];
        if (dustEffect != null)
        {
            if (emit)
            {
                dustEffect.Play();
            }
            else
            {
                dustEffect.Stop();
            }
        }
    }

    private void FragmentBody(BaseAttack attack)
    {
        int numBody = m_BodyParts.Count;
        float lifeRatio = m_BattleData.LifeCur / m_BattleData.LifeMax;
        for (int i = 0; i < numBody; ++i)
        {
            // Part i breaks when the life ratio drops below 1 − (i+1)/(n+1); with 3 parts the
            // limits are 0.75, 0.5 and 0.25, and one heavy hit can break several parts at once.
            float lifeLimit = 1.0f - (i + 1.0f) / (numBody + 1.0f);
            if (lifeRatio < lifeLimit && m_BodyParts[i].activeSelf)
            {
                m_BodyParts[i].SetActive(false);

                if (m_BodyFragments[i] != null)
                {
                    GameObject fragment = PoolSpawner.Spawn(m_BodyFragments[i].gameObject, m_BodyParts[i].transform.position, Quaternion.identity, null);
                    FragmentTrack track = fragment.GetComponent<FragmentTrack>();
                    // Each piece receives the breaking attack's physics before the track is
                    // initialized.
                    foreach (PartsTrack part in track.GetParts())
                    {
                        attack.ApplyPhysics(part);
                    }
                    track.Initialize();
                }
                // Parts break in list order because the limits fall as i grows, so this counter
                // names the next intact part for GetDamageEffectCenter.
                ++m_CurrentPartID;
                OnBodyFragmented(attack);
            }
        }
    }

    protected void OnDieEndLevel()
    {
        // Counts the kill even when m_DieEndLevel leaves the level running.
        ++SceneManager.Instance.m_BossAIKillCount;

        if(m_DieEndLevel)
        {
            SceneManager.Instance.OnInvokeEndLevel();
        }
    }

    private void OnDieSlowMotion()
    {
        // A duration of zero or less turns the death slow motion off.
        if (m_DieSlowMotionDuration > 0.0f)
        {
            SceneManager.Instance.StartSlowMotion(m_DieSlowMotionDuration, m_DieSlowMotionScale, true);
        }
    }
}
