/*
 * Follows the player character's position on each LateUpdate, and also at Awake and Start. The
 * tagged anchor object found in Awake supplies x instead, except while layer 0's current animation
 * state carries the excluded tag.
 */
using UnityEngine;

public class PlayerPosition : MonoBehaviour {

    public string   m_AnchorName = "buff_anchor";
    public string   m_ExcludeAnimationTag = "move";

    private GameObject m_BuffAnchor;

    void Awake()
    {
        m_BuffAnchor = Utilities.FindWithTag(m_AnchorName);

        LateUpdate();
    }

    void Start()
    {
        LateUpdate();
    }

	void LateUpdate ()
    {
	    if(CharacterController2D.Instance)
        {
             transform.position = CharacterController2D.Instance.transform.position;

             if (m_BuffAnchor != null)
             {
                 // During states tagged m_ExcludeAnimationTag, the character's own x is kept
                 // instead of the anchor's.
                 if (!CharacterController2D.Instance.animator.GetCurrentAnimatorStateInfo(0).IsTag(m_ExcludeAnimationTag))
                 {
                     Vector3 pos = transform.position;
                     pos.x = m_BuffAnchor.transform.position.x;
                     transform.position = pos;
                 }
             }
        }
	}
}
