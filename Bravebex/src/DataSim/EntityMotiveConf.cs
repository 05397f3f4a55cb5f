/*
 * Serializable holder for entity-motive sensitivity factors, stored by PlayerSimulator as
 * m_EntityMotiveConf.
 */
using System;
using UnityEngine;

namespace DataSim
{
    /// <summary>
    /// 实体动机配置
    /// </summary>
    [Serializable]
    public class EntityMotiveConf
    {
        public float m_StarUpSourceFactor = 0.25f;          ///< 升星数值敏感率
        public float m_LevelUpSourceFactor = 0.25f;         ///< 提升数值敏感率
        public float m_EquipUpSourceFactor = 0.1f;          ///< 装备提升敏感率
    }
}
