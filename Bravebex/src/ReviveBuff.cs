/*
 * Buff carrying ReviveBuffData that BuffPool exposes as its Revive entry.
 */
using UnityEngine;

public class ReviveBuff : BaseBuff
{
    public ReviveBuffData m_ReviveBuffData;
}
