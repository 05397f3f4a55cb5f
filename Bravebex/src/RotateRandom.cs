/*
 * Each time the object is enabled, adds a random z rotation between m_MinCone and m_MaxCone
 * degrees on top of the current rotation.
 */
using UnityEngine;

public class RotateRandom : MonoBehaviour {
	
	public float  m_MinCone;
	public float  m_MaxCone;
	
	// Use this for initialization
	void OnEnable () {
		float num = Random.Range(m_MinCone,m_MaxCone);
		transform.Rotate(new Vector3(0,0,num));
	}
}
