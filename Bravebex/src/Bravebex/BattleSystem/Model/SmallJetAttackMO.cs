/*
 * Makes a jet dash: while it lasts, it moves the caster along x by a speed curve and sets the
 * scene's global speed, then puts the speed back when it ends.
 */
using UnityEngine;
using Bravebex.BattleSystem.Data;

namespace Bravebex.BattleSystem.Model
{
	public class SmallJetAttackMO : SweepAttackMO
	{
		protected SmallJetAttackVO vo;
		protected override void OnStart ()
		{
			base.OnStart ();
			ValueObject = GetComponent<SmallJetAttackVO>();
			vo = ValueObject as SmallJetAttackVO;
			// The caster stops before the dash starts, and the magnet buff outlasts the dash by
			// 0.5 seconds.
			vo.m_Caster.fastbody.velocity = Vector2.zero;
            vo.m_Caster.GetBuffPool().NewBuff(vo.m_MagnetBuff, "JetMagnet",false, vo.m_DurationTime+0.5f);
		}
		protected override void OnUpdate ()
		{
			if(Time.time - m_StartTime > vo.m_DurationTime)
			{
				poolable.DeSpawn();
				return;
			}
			// progress runs from 0 to 1 over the duration: with m_DurationTime 2 and 1 second
			// elapsed it is 0.5. Only x changes, by the curve value times the scale times the
			// frame time.
			float progress = (Time.time - m_StartTime)/vo.m_DurationTime;
			vo.m_Caster.fastbody.position += new Vector2( vo.m_MoveSpeedCurve.Evaluate(progress)* vo.m_MoveSpeedScale *Time.deltaTime,0);
            // Set on every frame of the dash, so any other change to the global speed during it is
            // overwritten.
            SceneManager.Instance.m_GlobalSpeed = vo.m_GlobalSpeed;//喷射急速提高
			base.OnUpdate ();
		}
		protected override void OnEnd ()
		{
			if(vo.m_Caster.IsAlived())
			{
			    // Speed goes back to 1 only if the caster is still alive.
			    SceneManager.Instance.m_GlobalSpeed = 1f;//救场回来速度恢复
			}
			base.OnEnd ();
		}
        public override bool InRange(SkillCasterMO caster, out SkillAttackMO.PositionSide relativePos)
        {
            // InRange can run before OnStart has assigned vo, so it fetches the value object
            // itself.
            if (vo == null)
            {
                vo = GetComponent<SmallJetAttackVO>();
            }
            return InSkillCasterRange(caster, vo.m_MiniCastRadius, vo.m_MaxCastRadius, out relativePos);
        }
	}
}
