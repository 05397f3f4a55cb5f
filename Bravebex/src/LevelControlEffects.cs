using UnityEngine;
using IxvaZo;

/// <summary>
/// Shows the effect of a knight's or pet's star level on its model: m_LevelEffects[i] is shown
/// at star level i (the last one above that). Once bound to a knight or pet of the player, it
/// follows that one's star level.
/// </summary>
public class LevelControlEffects : MonoBehaviour
{
    public enum Type
    {
        eKnight,
        ePet
    }

    public GameObject[] m_LevelEffects;

    Type m_Type;
    int m_Index = -1;

    public void BindTypeIndex(Type type, int index)
    {
        m_Type = type;
        m_Index = index;
        Update();
    }

    void Update()
    {
        if (m_Index >= 0)
        {
            AssetHub asset = Player.Ins.Asset;
            SetStarLevel(m_Type == Type.eKnight ? asset.Knights[m_Index].StarLevel : asset.Pets[m_Index].StarLevel);
        }
    }

    public void SetStarLevel(int level)
    {
        int shown = Mathf.Min(level, m_LevelEffects.Length - 1);
        for (int i = 0; i < m_LevelEffects.Length; ++i)
        {
            m_LevelEffects[i].SetActive(i == shown);
        }
    }
}
