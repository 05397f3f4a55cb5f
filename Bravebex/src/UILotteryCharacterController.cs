/*
 * Creates a name card under the object tagged "FloatUICamera" on Awake, and shows or hides it
 * together with this component. If no such object is found, no card is made and GetNameCardInst
 * returns null.
 */
using UnityEngine;

public class UILotteryCharacterController : MonoBehaviour
{
	public Transform m_NameCardAnchor;
	public NameCardCtrl m_NameCardCtrl;

	protected NameCardCtrl m_NameCardInst = null;

	void Awake() {

		GameObject container = Utilities.FindWithTag("FloatUICamera");
		if( container != null )
		{
			m_NameCardInst = NGUITools.AddChild( container, m_NameCardCtrl.gameObject ).GetComponent<NameCardCtrl>();
		}
	}


	void OnEnable()
	{
		if( m_NameCardInst != null )
		{
			m_NameCardInst.gameObject.SetActive(true);
		}
	}
	void OnDisable()
	{
		if (m_NameCardInst != null)
		{
			m_NameCardInst.gameObject.SetActive(false);
		}
	}

	public NameCardCtrl GetNameCardInst()
	{
		return m_NameCardInst;
	}
}
