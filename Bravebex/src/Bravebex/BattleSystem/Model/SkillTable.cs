/*
 * Ranks attack types by fixed priority so that a caster's current skill can be checked for
 * immunity against an incoming attack. Init fills a static map from each type's full name to its
 * rank, and CheckImmuneAttack compares the ranks of the two attacks' runtime types.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bravebex.BattleSystem.Model
{
    public class SkillTable{
        /// <summary>
        /// Keyed by Type.ToString(), the namespace-qualified name, and shared by every caller. It
        /// stays empty until Init runs.
        /// </summary>
        private static Dictionary<string,int> SkillPriority = new Dictionary<string,int>();
        /// <summary>
        /// Must run exactly once, because Dictionary.Add throws ArgumentException on a repeated
        /// key, so a second call fails at the first entry.
        /// </summary>
        public static void Init(){
            SkillPriority.Add(typeof(ThornAttackMO).ToString(),    1);
            SkillPriority.Add(typeof(SweepAttackMO).ToString(),    2);
            SkillPriority.Add(typeof(AutoSweepAttackMO).ToString(),  3);
            SkillPriority.Add(typeof(CrashAttackMO).ToString(),  3);
            SkillPriority.Add(typeof(CrashPreDuelAttackMO).ToString(), 3);
            SkillPriority.Add(typeof(AutoBreakAttackMO).ToString(),  3);
            SkillPriority.Add(typeof(AutoSmallJetAttackMO).ToString(), 4);
            SkillPriority.Add(typeof(AutoShockAttackMO).ToString(),    4);
            SkillPriority.Add(typeof(AutoWaveAttackMO).ToString(),     4);
            SkillPriority.Add(typeof(AutoWhirlAttackMO).ToString(),    4);
            SkillPriority.Add(typeof(SmallJetAttackMO).ToString(),    5);  
            SkillPriority.Add(typeof(BreakAttackMO).ToString(),   5);
            SkillPriority.Add(typeof(ParryAttackMO).ToString(),       5);
            SkillPriority.Add(typeof(ShockAttackMO).ToString(),       7);
            SkillPriority.Add(typeof(WaveAttackMO).ToString(),    7);
            SkillPriority.Add(typeof(WhirlAttackMO).ToString(),   7);
            SkillPriority.Add(typeof(ShadowAttackMO).ToString(),  7);
            SkillPriority.Add(typeof(BigJetAttackMO).ToString(),  7);
            SkillPriority.Add(typeof(DuelAttackMO).ToString(),    8);
            SkillPriority.Add(typeof(SeparateDuelAttackMO).ToString(), 10);
        }
        private static int GetSkillPriority(string skillName)
        {
            // Types missing from the table rank 0, and that includes subclasses of listed types,
            // since lookups use the exact runtime type name.
            if (SkillPriority.ContainsKey(skillName))
                return SkillPriority[skillName];
            else
                return 0;
        }
        public static bool CheckImmuneAttack(SkillAttackMO mySkill,SkillAttackMO attack)
        {
            int mySkillPriority = GetSkillPriority(mySkill.GetType().ToString());
            int attackPriority =  GetSkillPriority(attack.GetType().ToString());

            // Immunity needs a strictly higher rank: DuelAttackMO (8) is immune to SweepAttackMO
            // (2), but ShockAttackMO and WaveAttackMO, both 7, are not immune to each other.
            if (mySkillPriority > attackPriority)
                return true;
            else
                return false;
        }
    }
}
