/*
 * Its OnDeSpawn reports completion, with true, to the caster cast as SpecialAI.
 */
using UnityEngine;

public class ProxySpecialAttack : SpecialAttack {

	void OnDeSpawn()
	{
		((SpecialAI)m_Caster).OnSpecialAttackComplete(true);
	}
}
