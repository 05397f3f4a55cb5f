// Stand-in of the NGUI plug-in: TypewriterEffect, which reveals the text of the label on its object
// a few characters at a time from when it is enabled.
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;

	UILabel mLabel;
	string mFullText = "";
	int mOffset = 0;
	float mNextChar = 0f;
	bool mReset = true;
	bool mActive = false;

	public bool isActive { get { return mActive; } }

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	void Update()
	{
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mReset)
		{
			mReset = false;
			mOffset = 0;
			mFullText = mLabel.text;
			mNextChar = Time.unscaledTime;
		}
		if (!mActive) return;

		while (mOffset < mFullText.Length && mNextChar <= Time.unscaledTime)
		{
			++mOffset;
			mNextChar += 1f / Mathf.Max(1, charsPerSecond);
		}
		mLabel.text = mFullText.Substring(0, mOffset);
		if (mOffset >= mFullText.Length) mActive = false;
	}

	/// <summary>Shows the whole text at once.</summary>
	public void Finish()
	{
		if (!mActive) return;
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mReset)
		{
			mReset = false;
			mFullText = mLabel.text;
		}
		mOffset = mFullText.Length;
		mLabel.text = mFullText;
		mActive = false;
	}
}
