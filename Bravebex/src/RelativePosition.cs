/*
 * Keeps the object at a fixed world offset from m_Target, in edit mode too; with no target, it
 * stays where it is.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RelativePosition : MonoBehaviour {
	
	public Transform  m_Target;
	
	public Vector3 m_Relative;
	
	
	
	void LateUpdate()
	{
		if(m_Target != null)
		{
			transform.position = m_Target.position + m_Relative; 
		}
	}
}
