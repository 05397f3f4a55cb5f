/*
 * Keeps a jet caster's x at or below End_Position, 8.5 by default: a caster beyond it is moved to
 * 8.49 at start and held at 8.5 while updating. When the jet ends with the caster alive and not
 * interrupted, a PKBossAIMO caster follows up with its break attack.
 */
using UnityEngine;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;

namespace Bravebex.BattleSystem.Model
{
    public class AutoSmallJetAttackMO : SmallJetAttackMO
    {
        bool _bInterrupt = false;

        [HideInInspector]
        public float End_Position = 8.5f;

        protected override void OnStart()
        {
            base.OnStart();

            if(vo.m_Caster.fastbody.position.x > End_Position)
            {
                Vector2 pos = vo.m_Caster.fastbody.position;
                pos.x = End_Position - 0.01f;
                vo.m_Caster.fastbody.position = pos;
            }
            _bInterrupt = false;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if(vo.m_Caster.fastbody.position.x >= End_Position)
            {
                Vector2 pos = vo.m_Caster.fastbody.position;
                pos.x = End_Position;
                vo.m_Caster.fastbody.position = pos;
            }
        }

        protected override void OnEnd()
        {
            base.OnEnd();

            if (vo.m_Caster.IsAlived() && !_bInterrupt)
            {
                PKBossAIMO boss = vo.m_Caster as PKBossAIMO ;
                if(boss != null)
                {
                    boss.DoBreakAttack();
                }
            }
        }
        /// <summary>
        /// Only records the interruption, so a later OnEnd skips the follow-up break attack.
        /// </summary>
        public override void DoInterruptStop()
        {
            _bInterrupt = true;
        }
    }
}
