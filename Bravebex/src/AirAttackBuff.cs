/*
 * Buff component holding an AirAttackBuffData extra damage ratio that BuffPool sums.
 */
using UnityEngine;

public class AirAttackBuff : BaseBuff
{
    public AirAttackBuffData m_AirAttackBuffData;
}
