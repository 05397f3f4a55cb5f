/*
 * Inert attack: it has no update and, with poolable cleared, is never despawned for leaving the
 * world.
 */
using UnityEngine;

public class DummyAttack : BaseAttack {

	
	protected override void OnStart()
	{
		base.OnStart();
		poolable = null;
	}
	
	protected override void OnUpdate()
	{
	}
}
