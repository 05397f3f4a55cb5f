/*
 * Moves the object every frame, including in the editor, to the position of an object found by tag
 * m_TagName plus m_Offset. The found object is cached and looked up again only when it is gone or
 * its tag no longer matches.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TagPosition : MonoBehaviour {

    public string m_TagName;
    public Vector3 m_Offset;

    private GameObject m_TagObj;

    void Awake()
    {
        Update();
    }

	// Use this for initialization
	void Start () {
        Update();
	}
	
	// Update is called once per frame
	void Update () {
        if (m_TagObj == null || !m_TagObj.tag.Equals(m_TagName))
        {
            m_TagObj = Utilities.FindWithTag(m_TagName);
        }

        if (m_TagObj != null)
        {
            transform.position = m_TagObj.transform.position + m_Offset;
        }
	}
}
