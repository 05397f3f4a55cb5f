/*
 * Flashes the colors of the renderers under m_AnimRoot along m_ColorCurve for m_Time seconds, then
 * restores the colors recorded when they were collected. Awake and ReInitShader gather each
 * material with a _Color property, skipping particle renderers and renderers that carry
 * SimpleShadow. They store the original colors at matching indices. Play starts the flash, Update
 * samples the gradient, and Stop writes the originals back.
 */
using UnityEngine;
using System.Collections.Generic;

public class WoundBlood : MonoBehaviour {

    public float m_Time = 1f;
    public Gradient m_ColorCurve;
    public GameObject m_AnimRoot;

	List<Material> m_Materials;
	List<Color> m_OriginalColors;

    private bool m_Playing;
    private float m_PlayTime;

	// Use this for initialization
    void Awake () {
		// Skips collection if the list already exists.
		if (m_Materials == null)
		{
			m_Materials = new List<Material>();
			if ( m_AnimRoot != null ) {
				Renderer[] comps = Utilities.GetComponentsInChildren<Renderer>(m_AnimRoot);
				foreach (var t in comps)
				{
					System.Type type = t.GetType();
                    if (type != typeof(ParticleRenderer) && type != typeof(ParticleSystemRenderer) && t.GetComponent<SimpleShadow>() == null)
					{
						// Reading Renderer.materials gives instanced materials, so color changes
						// stay on this object.
						for (int i = 0; i < t.materials.Length; ++i)
						{
							Material m = t.materials[i];
							if (m.HasProperty("_Color"))
							{
								m_Materials.Add(m);
							}
						}
					}
				}
			}

			m_OriginalColors = new List<Color>();
			int count = m_Materials.Count;
			for (int i = 0; i < count; ++i)
			{
				// m_OriginalColors[i] belongs to m_Materials[i], and Stop relies on the two lists
				// having the same length.
				m_OriginalColors.Add(m_Materials[i].color);
			}
		}
	}

	/// <summary>
	/// Rebuilds both lists from scratch. The current colors become the new originals, so calling it
	/// during a flash records the tinted colors.
	/// </summary>
	public void ReInitShader() {
		m_Materials = new List<Material>();
		if ( m_AnimRoot != null ) {
			Renderer[] comps = Utilities.GetComponentsInChildren<Renderer>(m_AnimRoot);
			foreach (var t in comps)
			{
				System.Type type = t.GetType();
				if (type != typeof(ParticleRenderer) && type != typeof(ParticleSystemRenderer) && t.GetComponent<SimpleShadow>() == null)
				{
					for (int i = 0; i < t.materials.Length; ++i)
					{
						Material m = t.materials[i];
						if (m.HasProperty("_Color"))
						{
							m_Materials.Add(m);
						}
					}
				}
			}
		}
		
		m_OriginalColors = new List<Color>();
		int count = m_Materials.Count;
		for (int i = 0; i < count; ++i)
		{
			m_OriginalColors.Add(m_Materials[i].color);
		}
	}

	// Use this for initialization
	void Start () {
        Stop();
	}
	
	// Update is called once per frame
	void Update () {
        if (m_Playing)
        {
            // t runs from 0 to 1 over m_Time. For example, with m_Time 1, half a second in samples
            // the gradient's midpoint. The last sample is applied before Stop restores the
            // originals.
            float t = (Time.time - m_PlayTime) / m_Time;
            UpdateColor(m_ColorCurve.Evaluate(t));
            if (t >= 1f) Stop();
        }
	}

    public void Play()
    {
        // Calling Play during a flash does not restart it.
        if (!m_Playing)
        {
            m_Playing = true;
            m_PlayTime = Time.time;
        }
    }

    public void Stop()
    {
        m_Playing = false;
		int count = m_Materials.Count;
		for (int i = 0; i < count; ++i)
		{
			m_Materials[i].color = m_OriginalColors[i];
		}
    }

    public void UpdateColor(Color c)
    {
		int count = m_Materials.Count;
		for (int i = 0; i < count; ++i)
		{
			m_Materials[i].color = c;
		}
    }
}
