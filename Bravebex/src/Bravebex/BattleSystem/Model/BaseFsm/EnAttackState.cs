/*
 * Picks and fires one attack for the host character each time the entrusted AI enters this state,
 * then counts down a shared delay while it stays here. Enter gathers the skill slots whose
 * countdown reads zero, and slot 2 also needs full power. If the break trigger finds a breakable
 * target, it fires slot 0 instead. Otherwise it picks a random ready slot, falling back to slot 0
 * when that skill returns a negative result or when no slot is ready. Small jet and wave attacks
 * start a coroutine that fires slot 0 five more times after half a second, and set a one-second
 * static window that EnFinishAttackTransition waits on.
 */
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Model.AI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
    public class EnAttackState : HostAIState
    {
        /// <summary>
        /// Entity from the latest Enter; the Run*Logic helpers and the coroutine call DoSkill on
        /// it, so they rely on Enter having run first.
        /// </summary>
        HostCharacter owner;
        public EnAttackState(FiniteStateMachine<HostCharacter> sm) : base(sm)
        {

        }
        /// <summary>
        /// Static, so the window is shared by every instance: set to 1 after a small jet or wave
        /// attack, decremented in Execute, and read through IsInSequecneSkillTime.
        /// </summary>
        static float fNextSequenceSkillPrepareTime = 0;
        public static bool IsInSequecneSkillTime()
        {
            // True while the window is positive; a window of 1 second stays true for about 60
            // Execute calls at 60 fps.
            return fNextSequenceSkillPrepareTime > 0;
        }

        public override void Enter(HostCharacter entity)
        {
            ATrace.Log("Enter : EnAttackState State.");
            owner = entity;

            // Candidate slots 1, 2 and 4 are added only when their countdown is exactly zero; slot
            // 2 also needs power at or above its maximum, read from the singleton rather than the
            // entity.
            List<int> skillLst = new List<int>();
            {
                if (entity.GetCurCountDown(1) == 0f)
                {
                    skillLst.Add(1);
                }

                if (entity.GetCurCountDown(2) == 0f && HostCharacter.Instance.m_BattleData.PowerCur >= HostCharacter.Instance.m_BattleData.PowerMax)
                {
                    skillLst.Add(2);
                }

                if (entity.GetCurCountDown(4) == 0f)
                {
                    skillLst.Add(4);
                }
            }
            // A breakable target in range takes priority over any ready skill.
            if (entity.m_BreakTrigger.CanTriggerBreak())
            {
                RunBreakLogic();
            }
            else if(skillLst.Count>0)
            {
                // The int overload of Range excludes the upper bound, so with slots {1,4} the
                // index is 0 or 1.
                int randomSkill = UnityEngine.Random.Range(0, skillLst.Count);
                int nIndex = skillLst[randomSkill];
                // A negative result means the chosen skill did not start, and a sweep is fired
                // instead.
                int nRet = RunDoSkillLogic(nIndex);
                if (nRet < 0)
                {
                    RunSweepLogic();
                }
            }
            else
            {
                RunSweepLogic();
            }

            base.Enter(entity);
        }

        public override void Execute(HostCharacter entity)
        {
            // Counts down in scaled frame time.
            fNextSequenceSkillPrepareTime -= Time.deltaTime;
            base.Execute(entity);
        }

        public override void Exit(HostCharacter entity)
        {
            base.Exit(entity);
        }

        //以下 生成攻击指令 可以修改促进AI行为
        private int RunDoSkillLogic(int skill)
        {
            switch (skill)
            {
                case 1: // small jet
                    return RunSmallJetLogic();
                case 2: // big jet
                    return RunBigJetLogic();
                case 4: // wave attack
                    return RunSpecialLogic();
            }
            return -1;
        }

        private int RunSweepLogic()
        {
            // The first DoSkill(0) tests whether a sweep can start; only on a positive result are
            // four more calls issued, five in all.
            int nRet = owner.DoSkill(0);
            if (nRet > 0)
            {
                owner.DoSkill(0);
                owner.DoSkill(0);
                owner.DoSkill(0);
                owner.DoSkill(0);
                return nRet;
            }
            else
            {
                return -1;
            }
        }

        private int RunBreakLogic()
        {
            // Break uses the same five-call slot 0 pattern as the sweep; Enter ignores its result.
            int nRet = owner.DoSkill(0);
            if (nRet > 0)
            {
                owner.DoSkill(0);
                owner.DoSkill(0);
                owner.DoSkill(0);
                owner.DoSkill(0);
                return nRet;
            }
            else
            {
                return -1;
            }
        }

        private int RunSmallJetLogic()
        {
            int nRet = owner.DoSkill(1);
            if (nRet > 0)
            {
                // The follow-up calls run as a coroutine on the owner, not on this state, so they
                // continue after the state exits.
                owner.StartCoroutine(ReleaseBreakAttack());
                fNextSequenceSkillPrepareTime = 1;

                return nRet;
            }
            return -1;
        }

        IEnumerator ReleaseBreakAttack()
        {
            // Scaled half-second wait, then five slot 0 calls on whatever owner holds at that
            // moment.
            yield return new WaitForSeconds(0.5f);

            owner.DoSkill(0);
            owner.DoSkill(0);
            owner.DoSkill(0);
            owner.DoSkill(0);
            owner.DoSkill(0);
        }

        private int RunBigJetLogic()
        {
            // Power is checked again here; the power is cleared only on a positive result, and any
            // DoSkill result is returned unchanged.
            if (HostCharacter.Instance.m_BattleData.PowerCur >= HostCharacter.Instance.m_BattleData.PowerMax)
            {
                int nRet = owner.DoSkill(2);
                if (nRet > 0)
                {
                    HostCharacter.Instance.m_BattleData.PowerCur = 0;
                }
                return nRet;
            }
            return -1;
        }

        private int RunSpecialLogic()
        {
            int nRet = owner.DoSkill(4);
            if (nRet > 0)
            {
                //waveattack 额外效果
                if (owner.currentSkillAttckerMO.GetType() == typeof(WaveAttackMO))
                {
                    // Reached only when the current attacker's exact type is WaveAttackMO, not a
                    // subclass; slot 4 then gets the small jet's delayed follow-up and window.
                    owner.StartCoroutine(ReleaseBreakAttack());
                    fNextSequenceSkillPrepareTime = 1;
                }
                return nRet;
            }
            return -1;

        }

    }
}
