/*
 * Places a pooled prop instance at this anchor's x and z, with its height set above the current
 * scene level's road height by either a random or a fixed offset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PropAnchor : PoolableAnchor {

	public BaseProp m_Prop;
	public bool m_RandomHeight = true;
	public float m_RandomHeightMax = 2.5f;
	public float m_RandomHeightMin = 0.5f;
	public float m_Height = 0.5f;

	protected override void OnStart()
	{
		base.OnStart();

		// Positions the instance only when the base start has produced one; a missing prop leaves
		// nothing to move.
		if(m_Inst!= null)
		{
			m_Inst.transform.position = InitializePosition();
		}
	}

	protected override GameObject Source()
	{
		return m_Prop!= null?m_Prop.gameObject : null;
	}

	private Vector3 InitializePosition()
	{
		Vector3 pos = transform.position;
		if(m_RandomHeight)
		{
			// The offset is added to the road height, so with a road height of 1 and the default
			// range of 0.5 to 2.5 the prop lands between y 1.5 and 3.5.
			pos.y = Random.Range(m_RandomHeightMin,m_RandomHeightMax) + SceneManager.Instance.m_SceneLevel.RoadHeight;
		}
		else
		{
			pos.y = m_Height + SceneManager.Instance.m_SceneLevel.RoadHeight;
		}
		return pos;
	}
}
