using System;
using UnityEngine;

namespace DataSim
{
    /// <summary>
    /// 升级动机配置
    /// </summary>
    [Serializable]
    public class UpgradeMotiveConf
    {
        public float m_StarUpMotive = 0.2f;                 ///< 升星动机
        public float m_LevelUpMotive = 0.2f;                ///< 升级动机
        public float m_EquipUpMotive = 0.1f;                ///< 装备升级/升星动机
        /// <summary>
        /// 升级动机阈值
        /// 如果没有任何动机满足阈值，则玩家不会有任何升级行为
        /// </summary>
        public float m_UpgradeMotiveThreshold = 0.1f;      
    }
}
