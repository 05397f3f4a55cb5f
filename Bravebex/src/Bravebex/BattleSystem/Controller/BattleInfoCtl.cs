/*
 * Holds battle state in static fields shared by all callers: the host character's skill status and
 * move speed, the pair from before the last update, and the grade of the last parry.
 * GetPushPosition turns the current status into an x position. It starts from the host's position,
 * adds the thorn attack area's right edge and any per-skill extra distance, then takes off a small
 * margin. SetDead acts only for side 1, where it stops the PK boss's movement.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Controller
{
    public class BattleInfoCtl
    {
        public enum HostCharacterSkillStatus
        { 
            /// <summary>
            /// Values are single-bit flags except HCS_RUN, which equals HCS_NONE and so cannot be
            /// told apart from it.
            /// </summary>
            HCS_NONE = 0x0000,
            HCS_RUN = HCS_NONE,
            HCS_SWEEP = 0x0002,
            HCS_BREAK = 0x0004,
            HCS_SMALLJET = 0x0008,
            HCS_BIGJET = 0x0010,
            HCS_BUELATTACK = 0x0020,
            HCS_PARRY = 0x0040,
            HCS_WHIRL = 0x0080,
            HCS_SHOCK = 0x0100,
            HCS_WAVE = 0x0200,
            HCS_SHADOW = 0x0400,
        }

        public struct HostInfo
        {
            public float MoveSpeed;
            public HostCharacterSkillStatus hcs;
        }

        protected static HostInfo preHostInfo;
        static HostInfo curHostInfo;
        static GradeType lastParryGradeType = GradeType.None;
        public static void SetHostInfo(HostCharacterSkillStatus hcs, float MoveSpeed)
        {
            // The old pair is copied before being overwritten, so preHostInfo always lags one call
            // behind.
            preHostInfo = curHostInfo;
            curHostInfo.hcs = hcs;
            curHostInfo.MoveSpeed = MoveSpeed;
        }

        public static HostInfo GetHostInfo()
        {
            return curHostInfo;
        }

        public static float GetPushPosition()
        {
            HostCharacter hc = HostCharacter.Instance;
            // Forward reach added to the host's x in every case except break.
            float xOffest = ((Data.ThornAttackVO)hc.m_ThornAttack.ValueObject).m_AttackArea.max.x;
            float xPos = hc.transform.position.x;
            // Break uses the break trigger's right edge alone. Small jet, big jet and whirl add
            // their own extra distance. For example, host at 3, reach 1.5 and small-jet extra 0.5
            // give 3 + 1.5 - 0.2 + 0.5 = 4.8.
            switch (curHostInfo.hcs)
            {
                case HostCharacterSkillStatus.HCS_BREAK:
                    return hc.m_BreakTrigger.bounds.max.x - 0.2f;
                case HostCharacterSkillStatus.HCS_SMALLJET:
                    return xPos + xOffest-0.2f + hc.dataVO.m_ExtraJetingPushDistance;
                case HostCharacterSkillStatus.HCS_BIGJET:
                    // Uses whichever of the current and target x is further left.
                    float xPos2 = Mathf.Min(xPos, hc.m_TargetPos.x);
                    return xPos2 + xOffest-0.2f + hc.dataVO.m_ExtraDashingPushDistance;
                case HostCharacterSkillStatus.HCS_BUELATTACK:
                    float xPos3 = Mathf.Min(xPos, hc.m_TargetPos.x);
                    return xPos3 + xOffest-0.1f;
                case HostCharacterSkillStatus.HCS_WHIRL:
                    return xPos + xOffest-0.2f + hc.dataVO.m_ExtraWhirlingPushDistance;
            }

            // Statuses without a case, such as none or sweep, come here. Duel mode uses a 0.1
            // margin instead of 0.2.
            float xPos1 = Mathf.Min(xPos, hc.m_TargetPos.x);
            SceneManagerPvP sm = SceneManager.Instance as SceneManagerPvP;
            if(sm != null && sm.IsInDuelMode())
                return xPos1 + xOffest-0.1f;

            return xPos1 + xOffest-0.2f; 
        }

        public static void SetDead(int who)
        {
            // Values other than 1 are ignored.
            if (who == 1)
            {
                PKBossAIMO pkBossAIMO = PKBossAIMO.Instance;
                pkBossAIMO.SetMoveSpeed(0);
            }
        }

        public static GradeType GetLastParryGradeType()
        {
            return lastParryGradeType;
        }

        public static void SetLastParryGradeType(GradeType grade)
        {
            lastParryGradeType = grade;
        }
    }
}
