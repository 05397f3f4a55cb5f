/*
 * Lists the four parameter kinds: trigger, integer, float and bool.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public enum ParametersType
    {
        PT_Trigger,
        PT_Integer,
        PT_Float,
        PT_Bool
    }
}
