/*
 * Each LateUpdate, writes m_Color to the _Color property of every material under this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialColorControl : MonoBehaviour {
	
	public	Color	m_Color = Color.white;
	
	private List<Material> m_Materials = new List<Material>();
	
	public void Start()
	{
		
		m_Materials.Clear();
	}
	void  LateUpdate()
	{ 
		// Materials are gathered on the first LateUpdate after Start clears the list. If none has
		// _Color, the search repeats every frame.
		if(m_Materials.Count == 0)
		{
			Renderer[] renderers = 	Utilities.GetComponentsInChildren<Renderer>(gameObject);
			for (int i = 0; i < renderers.Length; ++i)
			{
				if(renderers[i].materials != null)
				{
					for (int j = 0; j <  renderers[i].materials.Length; ++j) {
						Material material =  renderers[i].materials[j];
						if (material.HasProperty("_Color")) {
							m_Materials.Add(material);
						}
					}
				}
			}
		}
		
		for (int i = 0; i < m_Materials.Count; ++i) {
			
			m_Materials[i].SetColor("_Color", m_Color);
		}
	
	}
}
