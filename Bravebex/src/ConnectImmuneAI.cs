/*
 * While any chain to an allowed nearby mob survives, keeps an immune buff from this object's own
 * buff pool active and plays a shield effect. When the last chain goes, the shield stops and the
 * buff is despawned.
 */
using UnityEngine;

public class ConnectImmuneAI : ConnectBaseAI 
{
    public BaseBuff m_ImmuneBuffPrefab;
    public GameObject m_ShieldEffect;

    private ImmuneBuff m_ImmuneBuff = null;
    private PSController m_ShieldEffectPS = new PSController();

    /// <summary>
    /// Each start begins with a fresh particle controller and no buff.
    /// </summary>
    protected override void Start()
    {
        m_ImmuneBuff = null;
        m_ShieldEffectPS = new PSController();
        base.Start();
    }

    protected override void Update()
    {
        if (!m_IsInit || m_IsFinished)
        {
            if (!m_IsInit && SceneManager.Instance != null && SceneManager.Instance.IsPlaying())
            {
                SetConnectCasters();
            }
        }
        else
        {
            base.Update();
            // The buff and the shield controller are set up in the first linked frame in which no
            // buff exists yet.
            if(m_ImmuneBuff == null && !m_IsFinished)
            {
                m_ShieldEffectPS.Initialize(m_ShieldEffect, true);
                SimpleAI simpleAI= gameObject.GetComponent<SimpleAI>();
                BuffPool pool = simpleAI.GetBuffPool();
                m_ImmuneBuff = pool.NewBuff(m_ImmuneBuffPrefab,"减伤") as ImmuneBuff;
                
            }

            showShieldEffect(!m_IsFinished);

            // base.Update sets m_IsFinished in this same frame, and later frames take the first
            // branch, so the despawn happens only in the frame the last chain disappears.
            if (m_IsFinished)
            {
                PoolSpawner.DeSpawn(m_ImmuneBuff.gameObject);
            }
        }
    }
    
    /// <summary>
    /// Stops only a shield that is playing, so repeated calls with false change nothing.
    /// </summary>
    private void showShieldEffect(bool isShow)
    {
        if(m_ShieldEffect != null && m_ShieldEffectPS != null)
        {
           if(isShow)
           {
                m_ShieldEffectPS.Play();
           }else
           {
               if(m_ShieldEffectPS.IsPlaying())
               {
                    m_ShieldEffectPS.Stop();
               }
           }
        }
    }
    
	
}
