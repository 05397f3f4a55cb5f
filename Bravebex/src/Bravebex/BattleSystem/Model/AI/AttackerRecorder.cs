/*
 * Tracks which skill attack is hitting a PK boss and applies pushback when attacks end.
 * OnGetAttacked records the attack and its time, and pushes at once on the last hit of a big jet.
 * OnComboAttackEnd and OnAttackEnd clear the record and push for break and wave attacks. Update
 * ends a break attack on its own 0.5 s after it was recorded.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model.AI;
namespace Bravebex.BattleSystem.Model.AI
{
    public class AttackerRecorder
    {
        float attackedStartTime = 0;
        SkillAttackMO attackSkillObject = null;
        PKBossAIMO host;
        public AttackerRecorder(PKBossAIMO host)
        {
            this.host = host;
        }

        public bool InBreakAttack()
        {
            if (attackSkillObject != null && attackSkillObject.GetType() == typeof(BreakAttackMO))
                return true;
            return false;
        }

        public bool IsBeingAttcked()
        {
            if (attackSkillObject != null)
            {
                // Being hit while the host has its own attack object is logged as an error, but
                // the method still returns true.
                if (host.attackObject != null)
                {
                    Debuger.LogError("AttackerRecorder:IsBeingAttacked! Error!");
                }
                return true;
            }

            return false;
        }

        public SkillAttackMO GetAttackerSkill()
        {
            return attackSkillObject;
        }

        public void Update()
        {
            // Example: recorded at 10.0 s, the break ends on the first Update after 10.5 s.
            if (attackSkillObject != null && attackSkillObject.GetType() == typeof(BreakAttackMO) && Time.time - attackedStartTime > 0.5f)
            {
                OnComboAttackEnd(attackSkillObject);
            }
        }
     

        public void OnComboAttackEnd(SkillAttackMO attack)
        {
            // The record is cleared for every attack type, before any pushback.
            attackSkillObject = null;
            if (attack.GetType() == typeof(BreakAttackMO))
            {
                BreakAttackMO breakAttackMO = attack as BreakAttackMO;
                // Randomness r scales the push by a factor between 1 - r and 1, so with r 0.2 it
                // keeps 80 to 100% of its speed.
                Vector2 pushSpeed = breakAttackMO.GetPushBackSpeed() * Random.Range(1 - host.vo.m_PushbackRandomness, 1);
                host.moveController.DoPushBack(pushSpeed);
            }
        }
        
        public void OnAttackEnd(SkillAttackMO attack)
        {
            if (attack.GetType() == typeof(WaveAttackMO))
            {
                WaveAttackMO waveAttackMO = attack as WaveAttackMO;
                Vector2 pushSpeed = waveAttackMO.GetPushBackSpeed() * Random.Range(1 - host.vo.m_PushbackRandomness, 1);
                host.moveController.DoPushBack(pushSpeed);
            }

            attackSkillObject = null;
     
        }

        public void OnGetAttacked(SkillAttackMO attack)
        {
            // A new hit replaces any attack already recorded and restarts the break timer.
            attackedStartTime = Time.time;
            attackSkillObject = attack;

            if (attack.GetType() == typeof(BigJetAttackMO))
            {
                BigJetAttackMO bigJetAttackMO = attack as BigJetAttackMO;
                if (bigJetAttackMO.IsLastAttack())
                {
                    Vector2 pushSpeed = bigJetAttackMO.GetPushBackSpeed() * Random.Range(1 - host.vo.m_PushbackRandomness, 1);
                    host.moveController.DoPushBack(pushSpeed);
                }
            }
        }
    }
}
