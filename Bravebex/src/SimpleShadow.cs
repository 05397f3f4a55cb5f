using UnityEngine;

/// <summary>
/// A character's flat shadow. It is drawn through BatchManager together with the other shadows,
/// its own renderer off, until DisableBatchRender gives the drawing back to its renderer (so it
/// can fade on its own).
/// </summary>
public class SimpleShadow : MonoBehaviour
{
	BatchRenderData m_RenderData;
	bool m_BatchDisabled;

	void Start()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		Renderer r = GetComponent<Renderer>();
		if (!m_BatchDisabled && mf != null && r != null)
		{
			m_RenderData = new BatchRenderData();
			m_RenderData.mesh = mf.sharedMesh;
			m_RenderData.material = r.sharedMaterial;
			m_RenderData.layer = gameObject.layer;
			r.enabled = false;
		}
	}

	void LateUpdate()
	{
		if (m_RenderData != null)
		{
			m_RenderData.transform = transform.localToWorldMatrix;
			BatchManager.Instance.AddRenderData(m_RenderData);
		}
	}

	public void DisableBatchRender()
	{
		m_BatchDisabled = true;
		m_RenderData = null;
		GetComponent<Renderer>().enabled = true;
	}
}
