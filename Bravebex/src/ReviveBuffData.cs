/*
 * Revive settings held in a class, so BuffPool shares this reference instead of merging values.
 */
using System;
using UnityEngine;

[Serializable]
public class ReviveBuffData
{
    public float ReviveLifePercent;
    public float DashDuration;
    public GameObject m_ReviveEffect;
}
