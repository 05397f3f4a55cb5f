/*
 * Fades every renderer of the object in and out through the alpha of _TintColor on their material
 * instances, and sets the child animator's speed from the global game speed. FadeIn and FadeOut
 * start a timed fade that Update turns into an opacity each frame. Opacity is forced to zero while
 * the game is paused.
 */
using UnityEngine;
using System.Collections.Generic;

public class Suduxian : MonoBehaviour {
	private enum State { eNormal, eFadingIn, eFadingOut, eHidden };

    public float GlobalSpeedFactor = 0f;
    public float Speed = 1f;

    State state;
	List<Material> materials;
	float time;
	float fadeTime;
	Animator animator;

	// Use this for initialization
	void Awake () {
		materials = new List<Material>();
		Renderer[] arr = Utilities.GetComponentsInChildren<Renderer>(gameObject);
		foreach (Renderer v in arr) {
			// Reading Renderer.material gives each renderer its own material instance, which
			// starts at _Opacity 0.
			v.material.SetFloat("_Opacity", 0f);
			materials.Add(v.material);
		}

		animator = Utilities.GetComponentInChildren<Animator>(gameObject);
	}

	void Start () {
		state = State.eNormal;
	}
	
	// Update is called once per frame
	void Update () {
		float opacity = 0f;
		switch (state) {
		case State.eNormal:
			opacity = 1f;
			break;
		case State.eFadingIn:
			// For example, a fadeTime of 0.5 reaches opacity 0.5 after 0.25 seconds. eHidden
			// matches no case, so opacity stays 0.
			opacity = Mathf.Clamp01((Time.time - time) / fadeTime);
			if (opacity == 1f) {
				state = State.eNormal;
			}
			break;
		case State.eFadingOut:
			// Once fully faded out, the state stays hidden, at zero opacity, until the next FadeIn.
			opacity = 1f - Mathf.Clamp01((Time.time - time) / fadeTime);
			if (opacity == 0f) {
				state = State.eHidden;
			}
			break;
		}

        // For example, Speed 1, GlobalSpeedFactor 0.5 and a global speed of 3 give 1 + 2 * 0.5 =
        // 2.
        float speed = Speed + (SceneManager.Instance.m_GlobalSpeed - 1f) * GlobalSpeedFactor;
		animator.speed = speed;

        if (SceneManager.Instance.Pause)
        {
            opacity = 0f;
        }

		int count = materials.Count;
		for (int i = 0; i < count; ++i) {
			Material material = materials[i];
			// Alpha is half the opacity, so fully visible means alpha 0.5.
			material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, opacity * 0.5f));
		}
	}

	public void FadeIn(float t) {
		// Ignored while a fade is already running. The 0.001 floor keeps Update from dividing by
		// zero.
		if (state == State.eNormal || state == State.eHidden) {
			state = State.eFadingIn;
			time = Time.time;
			fadeTime = Mathf.Max(t, 0.001f);
		}
	}

	public void FadeOut(float t) {
		if (state == State.eNormal) {
			state = State.eFadingOut;
			time = Time.time;
			fadeTime = Mathf.Max(t, 0.001f);
		}
	}
}
