/*
 * Queues stories so that one plays at a time. Spawn creates an instance at once only when the
 * queue is empty and otherwise returns null; Update spawns the head of the queue after the
 * previous story has removed itself through OnStoryDeSpawn. Instances are placed under the story
 * camera with the prefab's scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour
{
	[System.Serializable]
	public struct Control
	{
		public GameObject go;
		public string name;
	}
	/// <summary>
	/// A prefab and its live instance; the instance stays null until the entry reaches the head of
	/// the queue.
	/// </summary>
	struct Item
	{
		public Story story;
		public Story instance;
	}
	
	public static StoryManager Instance;
	public Camera m_StoryCamera = null;
	public List<Control> m_ControlList = null;
	public List<GameObject> m_InputBlockers = null;
	public WaitingBlock m_WaitingBlock = null;
	
	[HideInInspector] public Story m_ActiveStory = null;
	
	private List<Item> m_StoryList = new List<Item>();
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update()
	{
		if (m_StoryList.Count > 0)
		{
			Item item = m_StoryList[0];
			if (item.instance == null)
			{
				GameObject go = PoolSpawner.Spawn(item.story.gameObject, m_StoryCamera.transform.position, m_StoryCamera.transform.rotation, m_StoryCamera.transform);
				item.instance = go.GetComponent<Story>();
				go.transform.localScale = item.story.transform.localScale;
				// Item is a struct, so the updated copy must be written back.
				m_StoryList[0] = item;
				m_ActiveStory = item.instance;
			}
		}
	}
	
	public Story Spawn(Story story)
	{
		Item item;
		item.story = story;
		item.instance = null;
		if (m_StoryList.Count == 0)
		{
			GameObject go = PoolSpawner.Spawn(story.gameObject, m_StoryCamera.transform.position, m_StoryCamera.transform.rotation, m_StoryCamera.transform);
			item.instance = go.GetComponent<Story>();
			m_ActiveStory = item.instance;
			go.transform.localScale = story.transform.localScale;
		}
		m_StoryList.Add(item);
		return item.instance;
	}
	
	/// <summary>
	/// subidx 0 returns the named control itself and subidx n returns its child n-1, so subidx 2
	/// gives the second child; returns null when no name matches.
	/// </summary>
	public GameObject FindControl(StoryControlItem item)
	{
		for (int ii=0; ii<m_ControlList.Count; ++ii)
		{
			Control c = m_ControlList[ii];
			
			if (c.name.Equals(item.name))
			{
				if (item.subidx == 0)
				{
					return c.go;
				}
				else
				{
					return c.go.transform.GetChild(item.subidx-1).gameObject;
				}
			}
		}
		return null;
	}
	
	public void OnStoryDeSpawn(Story story)
	{
		for (int ii=0; ii<m_StoryList.Count; ii++)
		{
			if (m_StoryList[ii].instance == story)
			{
				m_StoryList.RemoveAt(ii);
				// Clears the active story even when another is still queued; Update sets it again
				// when the next one spawns.
				m_ActiveStory = null;
				break;
			}
		}
	}
	
	public bool IsAnyInputBlockerActive()
	{
		for (int ii=0; ii<m_InputBlockers.Count; ++ii)
		{
			if (m_InputBlockers[ii].activeInHierarchy)
			{
				return true;
			}
		}
		return false;
	}
}
