using UnityEngine;

namespace FendaTix
{
    // Wrap some data for Equipment to upgrade
    public class EquipGrowTable
    {
        // Upgrade cost table
        public EquipGrowTable()
        {
        }

        /// <summary>
        /// Per-level upgrade costs; the arrays are assigned by whoever fills in the table.
        /// </summary>
        public int[] LvUpCoinCost
        {
            get;
            set;
        }

        public int[] LvUpExpCost
        {
            get;
            set;
        }
    }
}
