using UnityEngine;

namespace Bravebex.BattleSystem.Model.BaseFsm
{
	/// <summary>
	/// The least a character condition holds: the model object whose animator is driven.
	/// </summary>
	public class BaseCondition
	{
		public GameObject Model;
	}
}
