/*
 * Produces a simulated battle result for a player on a field. GetStarCnt picks 0 to 3 stars by the
 * pass mode. Simulate then fills in score, coins, distance and pickups, either as fixed expected
 * values or as random values in ranges, and zeroes them all when no star is earned. In
 * FailureCount mode, per-level counter arrays keep their state between calls. Each level first
 * fails a set number of times, then earns 1 or 2 stars a set number of times, then earns 3 stars.
 * Init resets those counters.
 */
using System;
using IxvaZo;
using FendaTix;
using UnityEngine;

namespace DataSim
{
    [Serializable]
    public class BattleSimulator : IBattleSimulator
    {
        /// <summary>
        /// Chooses how the star count is decided in GetStarCnt.
        /// </summary>
        public enum ResMode
        {
            FailureCount,
            SkillAndStrength,
            Cheating
        }
        public ResMode m_PassMode;
        public ResMode m_PerfectMode;

        public int m_ScoreMin = 0;
        public int m_ScoreMax = 100;
        public int m_ScoreExp = 0;

        public int m_CoinMin = 50;
        public int m_CoinMax = 150;
        public int m_CoinExp = 100;

        public int m_DistanceMin = 2000;
        public int m_DistanceMax = 4000;
        public int m_DistanceExp = 3000;

        public int m_BossKilled = 1 ;
        public int m_DiamondPicked = 1;

        /// <summary>
        /// Expectation uses the fixed *Exp values, and Range draws random values from the Min/Max
        /// bounds.
        /// </summary>
        public enum NumericMode
        {
            Expectation,
            Range
        }
        public NumericMode m_NumericMode;

        /// <summary>
        /// These are per-level targets, indexed by ModeLevel - 1 for 49 levels. The OneStar arrays
        /// give how many zero-star results come first, and the Perfect arrays give how many 1-2
        /// star results follow.
        /// </summary>
        public int [] m_NormalOneStarFailExp = new int[49];
        public int [] m_HardOneStarFailExp = new int[49];
        public int [] m_NormalPerfectFailExp = new int[49];
        public int [] m_HardPerfectFailExp = new int[49];

        /// <summary>
        /// These are running counters checked against the matching target arrays. They persist
        /// across Simulate calls until Init.
        /// </summary>
        public int [] m_NormalOneStarFailCnt = new int[49];
        public int [] m_HardOneStarFailCnt = new int[49];
        public int [] m_NormalPerfectFailCnt = new int[49];
        public int [] m_HardPerfectFailCnt = new int[49];

        public virtual BattleSimResult Simulate(IPlayer p, int fieldId )
        {
            BattleField field = ModelHub.Ins.GetModel<BattleField>(fieldId);
            BattleSimResult res = new BattleSimResult();
            // Stars are computed first because a zero-star result zeroes every other field.
            res.Stars = GetStarCnt(p, field);

            if (res.Stars > 0)
            {
                switch (m_NumericMode)
                {
                    case NumericMode.Expectation:
                        res.Score = m_ScoreExp;
                        res.CoinGet = m_CoinExp;
                        res.Distance = m_DistanceExp;
                        res.BossKilled = m_BossKilled;
                        res.DiamondPicked = m_DiamondPicked;
                        break;
                    case NumericMode.Range:
                        // Random.Range with int arguments excludes the maximum, so with the
                        // defaults the score is 0 to 99 and coins are 50 to 149.
                        res.Score = UnityEngine.Random.Range(m_ScoreMin, m_ScoreMax);
                        res.CoinGet = UnityEngine.Random.Range(m_CoinMin, m_CoinMax);
                        res.Distance = UnityEngine.Random.Range(m_DistanceMin, m_DistanceMax);
                        res.BossKilled = m_BossKilled;
                        res.DiamondPicked = m_DiamondPicked;
                        break;
                }
            }
            else
            {
                res.Score = 0;
                res.BossKilled = 0;
                res.CoinGet = 0;
                res.Distance = 0;
                res.DiamondPicked = 0;
            }

            return res;
        }

        private int GetStarCnt(IPlayer p, BattleField field)
        {
            int star = 0;
            switch (m_PassMode)
            {
                case ResMode.FailureCount:
                    // ModeLevel must be 1 to 49 so the index is 0 to 48; level 1 maps to index 0.
                    int idx = field.ModeLevel - 1;
                    if (field.ModeId == 100001) //Normal-Mode
                    {
                        // Example: if NormalOneStarFailExp[0] is 2 and NormalPerfectFailExp[0] is
                        // 1, level 1 returns 0, 0, then 1 or 2, then 3 on every later call.
                        if (m_NormalOneStarFailCnt[idx] < m_NormalOneStarFailExp[idx])
                        {
                            m_NormalOneStarFailCnt[idx] ++;
                            return 0;
                        }
                        else if( m_NormalPerfectFailCnt[idx] < m_NormalPerfectFailExp[idx])
                        {
                            m_NormalPerfectFailCnt[idx] ++;
                            // The int overload gives 1 or 2, never 3.
                            return UnityEngine.Random.Range(1, 3);
                        }
                        else
                        {
                            return 3;
                        }
                    }
                    else if (field.ModeId == 100002)
                    {
                        if (m_HardOneStarFailCnt[idx] < m_HardOneStarFailExp[idx])
                        {
                            m_HardOneStarFailCnt[idx] ++;
                            return 0;
                        }
                        else if( m_HardPerfectFailCnt[idx] < m_HardPerfectFailExp[idx])
                        {
                            m_HardPerfectFailCnt[idx] ++;
                            return UnityEngine.Random.Range(1, 3);
                        }
                        else
                        {
                            return 3;
                        }
                    }
                    // Fields in any other mode id always get 3 stars.
                    return 3;
                case ResMode.SkillAndStrength:
                    // Ability comes from the global Player's active knight, not from the player
                    // passed in as p.
                    float mySkill = IxvaZo.Player.Ins.Asset.ActiveKnight.FinalAbility;
                    float enemyAbility = field.EnemyStrength;
                    if (field.ModeId == 100001 || field.ModeId == 100002) 
                    {
                        // Example: against enemy strength 100, a skill of 99 gives 0 stars, 115
                        // gives 1, 140 gives 2, and 150 gives 3.
                        if (mySkill < enemyAbility)
                        {
                            return 0;
                        }
                        else if (mySkill < enemyAbility + 20)
                        {
                            return 1;
                        }
                        else if (mySkill < enemyAbility + 50)
                        {
                            return 2;
                        }
                        else
                        {
                            return 3;
                        }
                    }
                    return 3;
                case ResMode.Cheating:
                    star = 3;
                    break;
            }
            return star;
        }

        /// <summary>
        /// Only the counters are reset; the target arrays stay as configured.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < 49; i++)
            {
                m_NormalOneStarFailCnt[i] = 0;
                m_HardOneStarFailCnt[i] = 0;
                m_NormalPerfectFailCnt[i] = 0;
                m_HardPerfectFailCnt[i] = 0;
            }
        }
    }
}
