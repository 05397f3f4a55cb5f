/*
 * Holds one extra damage ratio. Merge adds two values on a by-value copy, so 0.25 plus 0.5 gives
 * 0.75.
 */
using System;
using UnityEngine;

[Serializable]
public struct AirAttackBuffData
{
    public float ExtraDamageRatio;

    public static AirAttackBuffData Merge(AirAttackBuffData lhs, AirAttackBuffData rhs)
    {
        lhs.ExtraDamageRatio += rhs.ExtraDamageRatio;

        return lhs;
    }
}
