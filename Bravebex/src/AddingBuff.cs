/*
 * Buff component carrying an AddingBuffData bonus that BuffPool sums every frame.
 */
using UnityEngine;

public class AddingBuff : BaseBuff
{
    public AddingBuffData m_AddingBuffData;
}
