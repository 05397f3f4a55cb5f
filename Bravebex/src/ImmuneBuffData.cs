/*
 * Holds one immunity value. Merge adds two values, and BuffPool clamps the total to 0-1.
 */
using System;
using UnityEngine;

[Serializable]
public struct ImmuneBuffData
{
    public float immunity;

    public static ImmuneBuffData Merge(ImmuneBuffData lhs, ImmuneBuffData rhs)
    {
        lhs.immunity += rhs.immunity;
        return lhs;
    }
}
