/*
 * Sets the colour-grading lookup texture on the target material and on an optional override
 * material. On quality levels above 0, it can also blend two LUTs into a 256×16 render texture.
 * Other code reaches it through the static Instance, and destroying it restores the default LUT.
 */
using UnityEngine;
public class LUTManager : MonoBehaviour
{
	public Material		m_TargetMaterial;
	
	public Texture2D	m_DefaultLUT;
	
	public Shader		m_BlendLUTShader;
	private RenderTexture m_RT;
	
	private Texture2D m_TransToLUT;
	private Material m_BlendLUT;
	
	private Material m_OverrideMat;
	void Awake()
	{
		if (QualitySettings.GetQualityLevel() > 0)
		{
			m_RT = new RenderTexture(256, 16, 0, RenderTextureFormat.ARGB32);
			m_RT.anisoLevel = 0;

			m_BlendLUT = new Material(m_BlendLUTShader);
		}


		Instance = this;
	}
	
	void OnDestroy()
	{
		SetDefaultLUT();
	}
	
	public void BlendLUT(Texture2D lut1, Texture2D lut2, float t)
	{
        // At quality level 0 no blend material is created, so blending does nothing and the
        // current LUT stays.
        if (m_BlendLUT != null)
        {
            m_BlendLUT.SetFloat("_Blend", t);
            m_BlendLUT.SetTexture("_LutTex", lut2);

            m_RT.DiscardContents();
            Graphics.Blit(lut1, m_RT, m_BlendLUT);

            SetLUT(m_RT);
        }
	}
	
	public void SetLUT(Texture lut)
	{
		if(m_OverrideMat != null) {
			m_OverrideMat.SetTexture("_LutTex", lut);
		}
		m_TargetMaterial.SetTexture("_LutTex", lut);
	}
	
	public void SetDefaultLUT()
	{
		SetLUT(m_DefaultLUT);
	}

	public void SetOverrideMaterial(Material mat)
	{
		m_OverrideMat = mat;
	}

    public static LUTManager	Instance;
}
