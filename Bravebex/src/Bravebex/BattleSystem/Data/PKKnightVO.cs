/*
 * Holds arrays of knight and boss prefab references assigned in the Inspector.
 */
using UnityEngine;
namespace Bravebex.BattleSystem.Data
{
	public class PKKnightVO : MonoBehaviour {
		public Bravebex.BattleSystem.Model.HostCharacter[] knightsPrefab;
		public Bravebex.BattleSystem.Model.AI.PKBossAIMO[] bossPrefab;
	}
}
