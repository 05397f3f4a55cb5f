/*
 * Shadow attack settings on top of the sweep attack: start and end positions, a global speed and a
 * combo duration.
 */
using UnityEngine;
namespace Bravebex.BattleSystem.Data
{
	public class ShadowAttackVO : SweepAttackVO 
	{
		public Vector3 m_StartPosition					= new Vector3(6.5f, 3, -11);
		public Vector3 m_EndPosition					= new Vector3(3.3f, 2.8f, -10);
		public float m_GlobalSpeed						= 1.5f;
		public float m_ComboDuration					= 0.3f;
	}
}
