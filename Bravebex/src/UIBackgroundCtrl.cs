/*
 * Fades one background in or out and drives its blur overlay and spawned effects. Callers set the
 * target flag m_Show through InitialHide, ShowNow, FadeIn or FadeOut. Each Update then steps
 * m_Alpha toward that target on unscaled time, writes it into every material under m_FadeRoot, and
 * deactivates the object once it is hidden at zero. Blur opacity follows the static Blur flag
 * scaled by that alpha.
 */
using UnityEngine;

public class UIBackgroundCtrl : MonoBehaviour 
{
	//====Inspector Settings=====//
	public MeshRenderer m_BlurBG;
	public float m_BlurTransTime = 0.1f;

	public GameObject m_Clear;
	public GameObject m_FadeRoot;
	public float m_TransTime = 0.2f;

	public GameObject m_Effect;

	public Poolable m_LiuXingEffect;
	public Vector2 m_LiuXingRandomTime = new Vector2(0, 5);
	public Vector2 m_LiuXingRandomPos = new Vector2(1, 1);
	public Vector2 m_LiuXingRandomSpeed = new Vector2(0.5f, 0.9f);

	//The actual show state of object
	bool m_Show = true;
	//The actual alpha of object
	float m_Alpha = 1;
	//====Alpha Setting=====//
	MeshRenderer[] meshRenderers;

	/// <summary>
	/// Shared by every background: switching it fades the blur in or out and suppresses effects on
	/// all of them.
	/// </summary>
	public static bool Blur = false;

	float m_NextLiuXingTime = 0;
	
	//====Initial and Update=====//
	void Awake()
	{
		meshRenderers = Utilities.GetComponentsInChildren<MeshRenderer>(m_FadeRoot);
		m_NextLiuXingTime = Time.unscaledTime +  Random.Range(m_LiuXingRandomTime.x, m_LiuXingRandomTime.y);
	}

	void Update()
	{
		UpdateClear();
		UpdateBlur();
		UpdateEffect();
		UpdateLiuXing();

		// m_Clear stays active while the blur overlay is not fully opaque.
		if(m_BlurBG.material.GetFloat("_Opacity") < 1)
			m_Clear.SetActive(true);
		else
			m_Clear.SetActive(false);
	}

	void UpdateClear()
	{
		float targetAlpha = m_Show ? 1 : 0;
		//Transition animation
		if(m_Alpha != targetAlpha)
		{
			m_Alpha = UpdateAlpha(m_Alpha, targetAlpha, m_TransTime);
			SetAlpha(m_Alpha);
		}
		// Once the object is inactive Update stops, so it stays hidden until FadeIn or ShowNow
		// activates it.
		if(gameObject.activeSelf && !m_Show && m_Alpha == 0)
		{
			gameObject.SetActive(false);
		}
	}

	void UpdateBlur()
	{
		float targetBlurValue = (Blur ? 1 : 0) * m_Alpha;
		float blurValue = m_BlurBG.material.GetFloat("_Opacity");
		//Transition animation
		if(blurValue != targetBlurValue)
		{
			blurValue = UpdateAlpha(blurValue, targetBlurValue, m_BlurTransTime);
			SetBlur(blurValue);
		}
	}

	void UpdateEffect()
	{
		if(m_Effect != null)
		{
			if(Blur)
				m_Effect.SetActive(false);
			else
				m_Effect.SetActive(m_Show);
		}
	}

	void UpdateLiuXing()
	{
		// The next time is rescheduled even when nothing spawns, so blur or hiding skips a slot
		// rather than queuing one.
		if(m_LiuXingEffect != null && Time.unscaledTime > m_NextLiuXingTime)
		{
			if(!Blur && m_Show)
			{
				var liuxing = PoolSpawner.Spawn(m_LiuXingEffect.gameObject, null);
				liuxing.transform.position = m_LiuXingEffect.transform.position + new Vector3(
					Random.Range(-1f, 1f) * m_LiuXingRandomPos.x,
					Random.Range(-1f, 1f) * m_LiuXingRandomPos.y,
					0
					);
				Animator liuxingAnim = liuxing.GetComponentInChildren<Animator>();
				liuxingAnim.speed = Random.Range(m_LiuXingRandomSpeed.x, m_LiuXingRandomSpeed.y);
			}
			m_NextLiuXingTime = Time.unscaledTime + Random.Range(m_LiuXingRandomTime.x, m_LiuXingRandomTime.y);
		}
	}

	/// <summary>
	/// Steps linearly at 1/transTime per unscaled second and clamps to land exactly on the target.
	/// A transTime of 0.2 gives 5 per second, so a full fade takes 0.2 s; a transTime of 0 makes
	/// the rate infinite and jumps straight to the target.
	/// </summary>
	float UpdateAlpha(float alpha, float targetAlpha, float transTime)
	{
		float transSpeed = 1 / transTime;
		//Transition animation
		if(alpha > targetAlpha)
		{
			alpha = Mathf.Max(alpha - transSpeed * Time.unscaledDeltaTime, targetAlpha);
		}
		else if(alpha < targetAlpha)
		{
			alpha = Mathf.Min(alpha + transSpeed * Time.unscaledDeltaTime, targetAlpha);
		}

		return alpha;
	}

	void SetAlpha(float alpha)
	{
		//Set renderer's alpha
		foreach(MeshRenderer meshRenderer in meshRenderers)
		{
			foreach(Material mat in meshRenderer.materials)
			{
				var color = mat.color;
				color.a = alpha;
				mat.color = color;
			}
		}
		m_Alpha = alpha;
	}

	void SetBlur(float alpha)
	{
		m_BlurBG.material.SetFloat("_Opacity", alpha);
		m_BlurBG.gameObject.SetActive(alpha > 0);
	}

	//====Public=====//
	public void InitialHide()
	{
		// Deactivates first, so no Update runs and alpha and blur stay at zero until the
		// background is shown again.
		gameObject.SetActive(false);
		m_Show = false;
		SetAlpha(0);
		SetBlur(0);
	}

	public void ShowNow()
	{
		gameObject.SetActive(true);
		m_Show = true;
		transform.position = Vector3.zero;
		SetAlpha(1);
		if(m_Effect != null)
			m_Effect.SetActive(true);
	}

	public void FadeIn()
	{
		// Alpha is left as it is, so UpdateClear ramps it up from its current value.
		gameObject.SetActive(true);
		m_Show = true;
		transform.position = Vector3.zero;
		if(m_Effect != null)
			m_Effect.SetActive(true);
	}

	public void FadeOut()
	{
		// Has no effect on an inactive background. The small z offset moves it off the z = 0
		// position that FadeIn and ShowNow use.
		if(gameObject.activeInHierarchy)
		{
			m_Show = false;
			transform.position = new Vector3(0, 0, -0.1f);
		}
	}
}
