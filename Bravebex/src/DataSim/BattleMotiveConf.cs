/*
 * Serializable holder for battle-motive tuning, which PlayerSimulator stores as m_BattleMotiveConf
 * and returns from GetBattleMotiveConf.
 */
using System;
using UnityEngine;

namespace DataSim
{
    /// <summary>
    /// 战斗动机配置
    /// </summary>
    [Serializable]
    public class BattleMotiveConf
    {
        public CurveEvaluator m_PassTendOnContinuousFail;   ///< 连续失败趋近
        public CurveEvaluator m_FunnyOnRepeativePlay;       ///< 重玩趣味性曲线
        public CurveEvaluator m_UpgradeOnContiousPendingFail;   ///< 升级连续失败
        /// <summary>
        /// The default values of these four factors add up to 1.0 (0.4 + 0.2 + 0.3 + 0.1).
        /// </summary>
        public float m_PassFactor = 0.4f;                   ///< 通关奖励比重 
        public float m_PerfectFactor = 0.2f;                ///< 无伤奖励比重
        public float m_DropFactor = 0.3f;                   ///< 掉落比重
        public float m_BattleFunnyFactor = 0.1f;            ///< 装备玩法
        /// <summary>
        /// The two pending-motive defaults also add up to 1.0.
        /// </summary>
        public float m_NormalPendingMotive = 0.7f;          ///< 普通待开动力
        public float m_HardPendingMotive = 0.3f;            ///< 挑战待开动力
    }
}
