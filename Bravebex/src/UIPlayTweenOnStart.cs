/*
 * Restarts the assigned tween from its beginning and plays it forward once, when the object
 * starts.
 */
using UnityEngine;

public class UIPlayTweenOnStart : MonoBehaviour {

	public UITweener m_Tweener;
	
	void Start()
	{
		m_Tweener.ResetToBeginning ();
		m_Tweener.PlayForward ();
	}
}
