/*
 * Fades a character out over m_Time seconds by driving material alpha from the transparency curve,
 * then deactivates the object. The first Play after a stop collects materials once.
 * Character-shader materials under m_AnimRoot are copied onto m_ReplaceShader, and shadow
 * materials with an _Opacity property are gathered. Update evaluates the curve each frame; at the
 * end it stops, disables the GameObject and switches the copied materials back to the character
 * shader. Stop only halts the fade and leaves the current alpha in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class FadeCharacterOpacity : MonoBehaviour
{
    public GameObject m_AnimRoot;
    public Shader m_ReplaceShader;
    public float m_Time = 1.0f;
    public AnimationCurve transparency;

    private List<Material> m_Materials;
    private List<Material> m_SimpleShadows;
    private bool m_Playing;
    private float m_PlayTime;
    private float m_DelayTime;

    void InitMaterial()
    {
        // Materials are gathered only once per component, and later Play calls reuse the same
        // lists.
        if (m_Materials == null)
        {
            m_Materials = new List<Material>();
            m_SimpleShadows = new List<Material>();

            if (m_AnimRoot != null)
            {
                Renderer[] renderers = Utilities.GetComponentsInChildren<Renderer>(m_AnimRoot);
                foreach (Renderer r in renderers)
                {
                    System.Type type = r.GetType();
                    // Particle renderers are skipped, so effects under the character are not
                    // faded.
                    if (type == typeof(ParticleRenderer)) continue;
                    if (type == typeof(ParticleSystemRenderer)) continue;

                    if (r.GetComponent<SimpleShadow>() == null)
                    {
                        for (int i = 0; i < r.materials.Length; ++i)
                        {
                            Material material = r.materials[i];
                            // Only character-shader materials with _Color are replaced, and each
                            // copy starts fully opaque with _Alpha 1.
                            if (material.HasProperty("_Color") && material.shader.name.Equals("QsGame/Character"))
                            {
                                Material newMat = new Material(m_ReplaceShader);
                                newMat.CopyPropertiesFromMaterial(material);
                                newMat.SetFloat("_Alpha", 1f);

                                r.materials[i] = newMat;
                                r.material = newMat;

                                m_Materials.Add(r.material);
                            }
                        }
                    }
                    else
                    {
                        SimpleShadow shadow = r.GetComponent<SimpleShadow>();
                        shadow.DisableBatchRender();

                        for (int i = 0; i < r.materials.Length; ++i)
                        {
                            Material material = r.materials[i];
                            if (material.HasProperty("_Opacity"))
                            {
                                m_SimpleShadows.Add(material);
                            }
                        }
                    }
                }

            }
        }
    }

    void RestoreOldShader()
    {
        for (int i = 0; i < m_Materials.Count; ++i)
        {
            Material material = m_Materials[i];
            material.shader = Shader.Find("QsGame/Character");
        }
    }

    void Start()
    {
        Stop();
    }

    void Update()
    {
        if (m_Playing)
        {
            // Gives progress after the delay. With m_Time 1 and a 0.5 s delay, 1.0 s after Play
            // gives 0.5. Before the delay ends the value is negative and clamps to 0.
            float c = (Time.time - m_PlayTime - m_DelayTime) / m_Time;
            c = Mathf.Clamp01(c);

            UpdateColor(transparency.Evaluate(c));

            if (c >= 1.0f)
            {
                Stop();
                gameObject.SetActive(false);
                RestoreOldShader();
            }
        }
    }

    public void Play(float fDelayTime)
    {
        if (!m_Playing)
        {
            InitMaterial();

            m_Playing = true;
            m_PlayTime = Time.time;
            m_DelayTime = fDelayTime;
        }
    }

    public void Stop()
    {
        m_Playing = false;
    }

    /// <summary>
    /// Relies on the lists created by the first Play, so it must not run before Play.
    /// </summary>
    public void UpdateColor(float c)
    {
        int count = m_Materials.Count;
        for (int i = 0; i < count; ++i)
        {
            m_Materials[i].SetFloat("_Alpha", c);
        }

        count = m_SimpleShadows.Count;
        for (int i = 0; i < count; ++i)
        {
            m_SimpleShadows[i].SetFloat("_Opacity", c);
        }
    }
}
