// Stand-in of the NGUI plug-in: UIPlaySound, which plays its clip when clicked or told to.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	void OnClick()
	{
		if (enabled) Play();
	}

	public void Play()
	{
		NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
