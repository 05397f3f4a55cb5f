/*
 * Shared holder for first-reward data. Models and Counts are parallel lists filled by
 * FirstRewardDataConf, where index i pairs a model ID with its count.
 */
using System.Collections.Generic;
using FendaTix;

namespace IxvaZo
{
    public class FirstRewardData
    {
        public FirstRewardData() { }
        private static readonly FirstRewardData instance = new FirstRewardData();
        public static FirstRewardData Ins
        {
            get
            {
                return instance;
            }
        }
        public List<int> Models = new List<int>();
        public List<int> Counts = new List<int>();
    }
}
