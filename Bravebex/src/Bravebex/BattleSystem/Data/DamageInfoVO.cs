/*
 * Component that only carries a damage check type for other code to read.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
    public class DamageInfoVO : MonoBehaviour
    {
        public DamageCheckType damageCheckType;
    }
}
