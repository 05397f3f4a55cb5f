/*
 * Each time the object is enabled, it hides every entry in m_Selector and then shows those whose
 * SceneType equals the current level's m_SceneType. Several entries can match, and all of them are
 * shown. m_Default is switched on only when none match, and it is never switched off here.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectorOnLevel : MonoBehaviour {

    [System.Serializable]
    public struct Item
    {
        public string SceneType;
        public GameObject go;
    }

    public GameObject m_Default;
    public List<Item> m_Selector;

	// Use this for initialization
	void OnEnable () {
        bool found = false;

        for (int i = 0; i < m_Selector.Count; ++i)
        {
            var item = m_Selector[i];
            item.go.SetActive(false);
        }

        for (int i = 0; i < m_Selector.Count; ++i)
        {
            var item = m_Selector[i];
            if (item.SceneType.Equals((SceneManager.Instance.m_SceneLevel.m_SceneType)))
            {
                item.go.SetActive(true);
                found = true;
            }
        }

        if (!found && m_Default != null)
        {
            m_Default.SetActive(true);
        }
	}
}
