/*
 * Buff carrying an immunity value, which its description appends after the base text.
 */
using UnityEngine;

public class ImmuneBuff : BaseBuff
{
    public ImmuneBuffData m_ImmuneBuffData;

    public override string GetDesc()
    {
        return m_Description+" "+m_ImmuneBuffData.immunity.ToString();
    }
}
