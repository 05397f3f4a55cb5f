/*
 * Runs the configured delegate whenever an animation event calls OnEvent.
 */
using UnityEngine;

public class AnimationEventDelegate : MonoBehaviour
{
	public EventDelegate m_Delegate;

	public void OnEvent () { m_Delegate.Execute(); }
}
