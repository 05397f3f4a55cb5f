/*
 * Links this object to up to m_ConnectCount living nearby mobs whose names match the allowed list,
 * with one chain object per link. m_ConnectCasters and m_SuoLians are parallel lists. Update
 * redraws each chain from this object to its target and despawns the chain once its target dies or
 * is gone. m_IsFinished turns true when no chain remains. SetConnectCasters is not called here;
 * the subclasses call it once the scene is playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectBaseAI : MonoBehaviour 
{
    public float m_ConnectRadius = 3.0f;
    public int m_ConnectCount = 3;
    public List<string> m_CanConnectCasterNames = null;
    public GameObject m_SuoLianPrefab = null;

    protected int m_Count = 0;
    protected bool m_IsInit = false;
    protected bool m_IsFinished = false;

    protected  List<BaseAI> m_ConnectCasters = new List<BaseAI>();
    protected  List<SuoLianAI> m_SuoLians = new List<SuoLianAI>();

    public void SetConnectCasters ()
    {
        m_ConnectCasters = new List<BaseAI>();
        m_SuoLians = new List<SuoLianAI>();
        FastBody selfFb = gameObject.GetComponent<FastBody>();
        // Searches only the Mobs layer, within m_ConnectRadius of this body.
        int num = FastPhysics.Instance.OverlapCircleNonAlloc(selfFb.position, m_ConnectRadius,
            Utilities.CachedFastbodies, LayerMask.GetMask("Mobs"));
        int connectCount = 0;
        Vector3 selfPosition = transform.position;
        for (int i = 0; i < num; ++ i)
        {
            FastBody victim = Utilities.CachedFastbodies[i];
            BaseAI victimAI = victim.GetComponent<BaseAI>();
            if (victimAI != null && victimAI.IsAlived() && CanConnect(victimAI))
            {
                Vector3 victimPosition = victimAI.transform.position;

                SuoLianAI suoLian = PoolSpawner.Spawn(m_SuoLianPrefab.gameObject, null).GetComponent<SuoLianAI>();
                suoLian.ResetPath(selfPosition, victimPosition);
                m_SuoLians.Add(suoLian);
                m_ConnectCasters.Add(victimAI);
                connectCount ++;
                // Stops after m_ConnectCount links; which mobs are picked depends on the order the
                // overlap query returns.
                if (connectCount == m_ConnectCount) break;
            }
        }
        m_Count = m_ConnectCasters.Count;
        // With no match m_IsInit stays false, so the subclasses retry the search on later frames.
        if (m_Count > 0) m_IsInit = true;
    }

    private bool CanConnect(BaseAI target)
    {
        int num = m_CanConnectCasterNames == null ? 0 : m_CanConnectCasterNames.Count;
        // Matches only instantiated copies: a listed name "Bat" matches an object named
        // "Bat(Clone)" but not one named "Bat".
        for (int i = 0; i < num; ++i)
        {
      
            //名字复制之后，后面增加(Clone);
            string cloneName = m_CanConnectCasterNames[i]+"(Clone)";
            if (target.name.Equals(cloneName))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsSuoLianAlive()
    {
        int num = m_SuoLians == null ? 0 : m_SuoLians.Count;
        for (int i = 0; i < num; ++i)
        {
            if (m_SuoLians[i] != null)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual void Start () 
    {
        m_IsInit = false;
        m_IsFinished = false;
    }

    protected virtual void Update()
    {
        Vector3 selfPosition = transform.position;
        // Index i pairs a target with its chain; chain slots are set to null rather than removed,
        // so the indexes of the two lists stay aligned.
        for (int i = 0; i < m_Count; ++i)
        {
            BaseAI connectCaster = m_ConnectCasters[i];
            if (connectCaster!= null && connectCaster.IsAlived() && m_SuoLians[i] != null)
            {
                Vector3 victimPosition = connectCaster.transform.position;
                m_SuoLians[i].ResetPath(selfPosition, victimPosition);
            }
            else if (m_SuoLians[i] != null)
            {
                PoolSpawner.DeSpawn(m_SuoLians[i].gameObject);
                m_SuoLians[i] = null;
            }
        }
        // Finished once every chain slot is null.
        m_IsFinished = !IsSuoLianAlive();
    }

    /// <summary>
    /// Despawns every remaining chain; m_IsFinished is left unchanged.
    /// </summary>
    public void OnDie()
    {
        clearAllSuoLians();
    }

    private void clearAllSuoLians()
    {
        int num = m_SuoLians == null ? 0 : m_SuoLians.Count;
        for (int i = 0; i < num; ++i)
        {
            if (m_SuoLians[i] != null)
            {
                PoolSpawner.DeSpawn(m_SuoLians[i].gameObject);
                m_SuoLians[i] = null;
            }
        }
    }

    void OnDrawGizmos() 
    {
        if (enabled)
        {
            OnEditorDraw();
        }
    }

    protected void OnEditorDraw()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, m_ConnectRadius);
    }
    
}
