/*
 * A shock skill that waits for its animation before firing. OnStart hides every child object and
 * blocks updates. The first combo animation event calls ReleaseFireball, which shows the children,
 * restarts the particle system and starts the value object's movement. Until then, OnUpdate skips
 * the base projectile logic.
 */
using UnityEngine;
using System.Collections.Generic;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
    public class AutoShockAttackMO : ShockAttackMO
    {
        List<GameObject> children = new List<GameObject>();
        bool _CanUpdate = false;

        protected override void OnStart()
        {
            // base.OnStart is not called; vo is set here and OnSkillStart runs at the end.
            this.vo = ValueObject as ShockAttackVO;
            children.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                children.Add(child);
                child.SetActive(false);
            }

            _CanUpdate = false;
            OnSkillStart();
        }

        protected override void OnUpdate()
        {
            if (_CanUpdate)
            {
                base.OnUpdate();
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            children.Clear();
        }

        void ReleaseFireball()
        {
            PlayCurrentComboEffect();

            for (int i = 0; i < children.Count; i++)
            {
                children[i].gameObject.SetActive(true);
            }

            _CanUpdate = true;

            // Clears the stop state and records the launch x before movement begins.
            m_IsStop = false;
            m_StopTime = 0;
            m_PS.Initialize(gameObject, true);
            m_PS.Play();
            m_InitialX = transform.position.x;
            vo.StartMove();
        }

        public override void OnComboAttackEvent(AnimationEvent e)
        {
            ReleaseFireball();
        }
    }
}
