/*
 * Splits a text asset on "|" into title, content and group labels, and the Yes and No buttons only
 * hide the box.
 */
using UnityEngine;

public class DisclaimerBox : MonoBehaviour
{

    public DynamicTextAsset m_TextAsset;

    public UILabel m_LabelContent;
    public UILabel m_LabelTitle;
    public UILabel m_LabelGroup;

    private string[] m_Text;

	// Use this for initialization
	public void Awake ()
    {
        // Empty pieces are dropped, so "A||B|C" gives three parts. With fewer than three parts,
        // the labels keep their prefab text.
        m_Text = m_TextAsset.text.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (m_Text.Length >= 3)
        {
            m_LabelTitle.text = m_Text[0];
            m_LabelContent.text = m_Text[1];
            m_LabelGroup.text = m_Text[2];
        }
	}

    public void OnYesClicked()
    {
        Hide();
    }

    public void OnNoClicked()
    {
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
