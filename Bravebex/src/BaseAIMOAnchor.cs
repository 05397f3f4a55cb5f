/*
 * Lets a pooled anchor pick which AI prefab to spawn, choosing by opponent knight, and positions
 * the instance when it starts. In a PvP scene the first right-side knight whose blood is above
 * zero picks the prefab by its knight id.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model.AI;

[ExecuteInEditMode]
public class BaseAIMOAnchor : PoolableAnchor
{
    public BaseAIMO[] m_BaseAI;

    protected override void OnStart()
    {
        base.OnStart();
        if (m_Inst != null)
        {
            // Position initialisation runs only once an instance exists after the base start.
            BaseAIMO baseMoAI = m_Inst.GetComponent<BaseAIMO>();
            baseMoAI.InitializePosition();
        }
    }

    protected override GameObject Source()
    {
        if (m_BaseAI == null)
        {
            return null;
        }

        // Stays 0 outside PvP or when no right-side knight has blood left, so the first entry is
        // the fallback.
        int knightId = 0;

        SceneManagerPvP sm = SceneManager.Instance as SceneManagerPvP;
        if (sm != null)
        {
            for (int i = 0; i < sm.rightKnights.Count; ++i)
            {
                SceneManagerPvP.KnightInf inf = sm.rightKnights[i];
                if (inf.blood > 0)
                {
                    knightId = inf.knight.KnightId;
                    break;
                }        
            }
        }

        return m_BaseAI[knightId] != null? m_BaseAI[knightId].gameObject : null;
    }

}
