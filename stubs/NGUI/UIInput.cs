// Stand-in of the NGUI plug-in: UIInput, a text field; what is typed is its value, cut to
// characterLimit and shown on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit = 0;

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (characterLimit > 0 && mValue.Length > characterLimit) mValue = mValue.Substring(0, characterLimit);
			if (label != null) label.text = mValue;
		}
	}
}
