/*
 * Shows a ground dust particle effect that matches the current scene level's dust type and keeps
 * it placed along the road. Update re-selects an item only when the level's dust type string
 * changes, and spawns that item's particle system once under this transform. LateUpdate positions
 * the object, while Play and Stop start and stop the chosen effect. Start captures
 * m_InitialRelativePos once, as the offset from the parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class DustEffect : MonoBehaviour
{
	[System.Serializable]
	public class DustItem
	{
		public GameObject	effect;
		public string		type;
		public bool			isLocal;
		
		/// <summary>
		/// Created the first time the item is chosen and reused on later switches back to it.
		/// </summary>
		internal PSController	ps;
	}
	
    public List<DustItem>	m_Dusts	= new List<DustItem>();
	
	private DustItem		m_CurrentItem;
	
	private Vector3			m_InitialRelativePos;
	private Vector3			m_LastPos;
	private string			m_LastDustType;
	private bool			m_Initialized;
	
	private void UpdateDust()
	{
		string dustType = SceneManager.Instance.m_SceneLevel.m_DustType;
		
		if (dustType != m_LastDustType)
		{
			m_LastDustType = dustType;
			
			m_CurrentItem = null;

			DustItem defaultItem = null;
			
			int count = m_Dusts.Count;
			for (int i = 0; i < count; i++)
			{
				DustItem item = m_Dusts[i];
				
				// The first entry with an empty type becomes the fallback when no entry matches
				// the level's dust type.
				if (defaultItem == null && string.IsNullOrEmpty(item.type))
				{
					defaultItem = item;
				}
				else if (dustType == item.type)
				{
					m_CurrentItem = item;
					break;
				}
			}
			
			if (m_CurrentItem == null)
			{
				m_CurrentItem = defaultItem;
			}

			if (m_CurrentItem != null && m_CurrentItem.effect != null && m_CurrentItem.ps == null)
			{
				GameObject obj = PoolSpawner.Spawn(m_CurrentItem.effect, transform.position, transform.rotation, transform);
		
				m_CurrentItem.ps = new PSController();
				m_CurrentItem.ps.Initialize(obj, true);
			}
			
			// After a switch, every effect is stopped, including the newly chosen one; it starts
			// only when Play is called.
			for (int i = 0; i < count; i++)
			{
				DustItem item = m_Dusts[i];
				
				if (item.ps != null)
				{
					item.ps.Stop();
				}
			}
		}
	}

    void Start()
	{
		if (!m_Initialized)
		{
			m_InitialRelativePos = transform.position - transform.parent.position;
			m_Initialized = true;
		}
		
		int count = m_Dusts.Count;
		for (int i = 0; i < count; i++)
		{
			DustItem item = m_Dusts[i];
			
			if (item.ps != null)
			{
				item.ps.Stop();
			}
		}
		
		m_LastPos = transform.position;
    }

    void Update()
	{
		UpdateDust();
	}
	
	void LateUpdate()
	{
		if (m_CurrentItem != null && m_CurrentItem.ps != null)
		{
			// Local dust is left behind the character. While not playing, it drifts left at the
			// ground layer speed; while playing, it snaps to the parent's x plus the stored
			// offset. Its height is always the road height.
			if (m_CurrentItem.isLocal)
			{
				Vector3 pos = m_LastPos;
				
				if (!m_CurrentItem.ps.IsPlaying())
				{
				    pos.x -= Utilities.CalcuateLayerDelta(SceneManager.Instance.m_SceneLevel.GroundLayerSpeed());
				}
				else
				{
					pos.x = transform.parent.position.x + m_InitialRelativePos.x;
				}
				
				pos.y = SceneManager.Instance.m_SceneLevel.RoadHeight;
				
				transform.position = pos;
				m_LastPos = pos;
			}
			else
			{
				transform.position = transform.parent.position + m_InitialRelativePos;
			}
		}
	}
	
	public void Play()
	{
		if (m_CurrentItem != null && m_CurrentItem.ps != null)
		{
			m_CurrentItem.ps.Play();
		}
	}
	
	public void Stop()
	{
		if (m_CurrentItem != null && m_CurrentItem.ps != null)
		{
			if (m_CurrentItem.ps.IsPlaying())
				m_CurrentItem.ps.Stop();
		}
	}
}
