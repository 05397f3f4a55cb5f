/*
 * Buff component whose DamageBuffData, hidden in the Inspector, BuffPool sums each frame.
 */
using UnityEngine;

public class DamageBuff : BaseBuff
{
    [HideInInspector]
    public DamageBuffData m_DamageBuffData;
}
