/*
 * Hit count for a shield; Merge adds counts, so BuffPool totals all active shields.
 */
using System;
using UnityEngine;

[Serializable]
public struct ShieldBuffData
{
    public int absorbCount;

    public static ShieldBuffData Merge(ShieldBuffData lhs, ShieldBuffData rhs)
    {
        lhs.absorbCount += rhs.absorbCount;
        return lhs;
    }
}
