/*
 * An idle skill state that remembers the last skill object and id, so a slow-motion animation
 * event arriving later can still reach that skill. Leaving the state forgets both.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Utils.State;
using Debug = Debuger;

namespace Bravebex.BattleSystem.Controller
{
    public class EmptySkillState : IState
    {
        protected SkillAttackMO cachedSkillObject;
        protected int previousSkillID = -1;

        public void OnEnter()
        {

        }

        public void OnExit(IState nextState)
        {
            cachedSkillObject = null;
            previousSkillID = -1;
        }

        public virtual void OnUpdate()
        {
        }

        public void SetPreviousSkillInfo(SkillAttackMO skill, int skillID)
        {
            cachedSkillObject = skill;
            previousSkillID = skillID;
        }

        public virtual void OnSlowMotion(AnimationEvent e)
        {
            // Only an event whose int matches the remembered id triggers slow motion; events from
            // other skills are ignored.
            if (cachedSkillObject != null && e.intParameter == previousSkillID)
            {
                cachedSkillObject.TriggerSlowMotion();
            }
        }
    }
}
