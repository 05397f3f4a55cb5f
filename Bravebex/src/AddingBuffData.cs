/*
 * Holds four additive award-ratio bonuses. Merge adds two records field by field, which lets
 * BuffPool total every active AddingBuff into one value.
 */
using System;
using UnityEngine;

[Serializable]
public struct AddingBuffData
{
    public float ExtraAngerAwardRatio;
    public float ExtraPropScoreAwardRatio;
    public float ExtraMobScoreAwardRatio;
    public float ExtraBossScoreAwardRatio;

    /// <summary>
    /// lhs is a by-value copy, so adding into it leaves the caller's struct unchanged; for example,
    /// ratios 0.1 and 0.2 merge to 0.3.
    /// </summary>
    public static AddingBuffData Merge(AddingBuffData lhs, AddingBuffData rhs)
    {
        lhs.ExtraAngerAwardRatio += rhs.ExtraAngerAwardRatio;
        lhs.ExtraPropScoreAwardRatio += rhs.ExtraPropScoreAwardRatio;
        lhs.ExtraMobScoreAwardRatio += rhs.ExtraMobScoreAwardRatio;
        lhs.ExtraBossScoreAwardRatio += rhs.ExtraBossScoreAwardRatio;

        return lhs;
    }
}
