/*
 * Break attack built on the sweep attack. On start it asks the VO for a grade based on the current
 * combo, shows that grade on the caster's grade tips unless it is None, and records it on
 * BattleInfoCtl as the last parry grade.
 */
using System;
using UnityEngine;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Controller;

namespace Bravebex.BattleSystem.Model
{
	public class BreakAttackMO : SweepAttackMO
    {
        [NonSerialized]
		private BreakAttackVO vo;

        private int m_GradeComboCount = 0; // 滑稽和落后(pow)的连击数

        public BreakAttackMO()
        {
        }

        protected override void OnStart()
        {
            // Reset before the base start, then filled through ref by IncreaseCriticalDamageRatio.
            m_GradeComboCount = 0; // 滑稽和落后(pow)的连击数

            base.OnStart();

            vo = GetComponent<BreakAttackVO>();

            this.ValueObject = vo;


            GradeType type = vo.IncreaseCriticalDamageRatio(m_CurrentCombo, ref m_GradeComboCount);
            if( type != GradeType.None)
            {
                HostCharacter m_Owner = vo.m_Caster as HostCharacter;
                m_Owner.m_GradeTips.Grade( type );
            }
            BattleInfoCtl.SetLastParryGradeType( type );
        }

        public override bool IsLastCombo()
        {
            // Ends early once the combo reaches the graded count minus one: a count of 3 ends at
            // combo 2, and a count of 0 makes every combo the last.
            return base.IsLastCombo() || m_CurrentCombo >= m_GradeComboCount-1;
        }
    }
}
