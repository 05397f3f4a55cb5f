/*
 * Shock attack settings with two damage phases. StartMove clears the explode flag, so damage reads
 * the pre-explosion values. Explode sets the flag, which switches GetBaseDamage and GetRatioDamage
 * to the sweep attack's combo-scaled values. Any hit resolved before Explode is called uses the
 * pre-explosion numbers.
 */
using UnityEngine;

namespace Bravebex.BattleSystem.Data
{
	public class ShockAttackVO : SweepAttackVO 
	{
		public AnimationCurve m_SpeedCurve;
		public float m_SpeedScale						= 10;
		// 当此位置到达时，停止移动
		public float m_StopDelta						= 5.5f;
		// 如果此值为-1，则表示技能释放时一直等到玩家出伤害范围
		public float m_StopDuration						= 1;
		public Bounds m_BombArea						= new Bounds(Vector3.zero, Vector3.one);
		
		public float m_PreBaseDamage					= 10.0f;
		public float m_PreRatioDamage					= 0;
		
		public float m_MiniCastRadius = 4.6f;
		public float m_MaxCastRadius = 5.2f;
		
		public Vector2 m_RepluseForceBeforeStop = new Vector2(100, 300);
		public GameObject m_StopEffect;
		
		/// <summary>
		/// Starts false, so until Explode is called the damage getters return m_PreBaseDamage and
		/// m_PreRatioDamage, which are 10 and 0 with the defaults.
		/// </summary>
		bool _bExplode = false;
		
		/// <summary>
		/// Adds the cast radii and the bomb area, converted to world space, to the sweep area gizmo
		/// drawn by the base class.
		/// </summary>
		override protected void OnEditorDraw()
		{
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position, m_MiniCastRadius);
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position, m_MaxCastRadius);
			Gizmos.color = Color.blue;
			Bounds worldBound = Utilities.TransformBounds(transform, m_BombArea); 
			Gizmos.DrawWireCube(worldBound.center, worldBound.size);
			base.OnEditorDraw();
		}
		
		public void StartMove()
		{
			_bExplode = false;
		}
		
		public void Explode()
		{
			_bExplode = true;
		}
		
		public override float GetBaseDamage()
		{
			return _bExplode ? base.GetBaseDamage() : m_PreBaseDamage;
		}
		
		public override float GetRatioDamage()
		{
			return _bExplode ? base.GetRatioDamage() : m_PreRatioDamage;
		}
	}
}
