/*
 * Holds seven additive damage bonuses: a base ratio, critical chance and critical damage, and one
 * ratio per attack kind. Merge sums two records field by field to build BuffPool's per-frame
 * total.
 */
using System;
using UnityEngine;

[Serializable]
public struct DamageBuffData
{
    public float ExtraBaseDamageRatio;
    public float ExtraCriticalProbability;
    public float ExtraCriticalDamageRatio;
    public float ExtraSweepAttackDamageRatio;
    public float ExtraJetAttackDamageRatio;
    public float ExtraBreakAttackDamageRatio;
    public float ExtraDashAttackDamageRatio;

    /// <summary>
    /// lhs is a by-value copy, so merging leaves the caller's struct unchanged. For example,
    /// critical probabilities 0.1 and 0.05 give 0.15, with no clamping.
    /// </summary>
    public static DamageBuffData Merge(DamageBuffData lhs, DamageBuffData rhs)
    {
        lhs.ExtraBaseDamageRatio += rhs.ExtraBaseDamageRatio;
        lhs.ExtraCriticalProbability += rhs.ExtraCriticalProbability;
        lhs.ExtraCriticalDamageRatio += rhs.ExtraCriticalDamageRatio;
        lhs.ExtraSweepAttackDamageRatio += rhs.ExtraSweepAttackDamageRatio;
        lhs.ExtraJetAttackDamageRatio += rhs.ExtraJetAttackDamageRatio;
        lhs.ExtraBreakAttackDamageRatio += rhs.ExtraBreakAttackDamageRatio;
        lhs.ExtraDashAttackDamageRatio += rhs.ExtraDashAttackDamageRatio;

        return lhs;
    }
}
