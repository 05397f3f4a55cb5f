using UnityEngine;

/// <summary>
/// A wrapping list: a few children stand for many rows, each one filled by onInitializeItem with
/// its row. Rows count down from 0 at the top (realIndex 0, -1, -2, ...); a child whose row is
/// outside minIndex..maxIndex is hidden.
/// </summary>
public class UIBetterGrid : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	/// <summary>
	/// Lays the children out from the top, one row each, and fills the rows in range.
	/// </summary>
	public void ResetPosition()
	{
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			child.localPosition = new Vector3(0f, -i * itemSize, 0f);
			bool inRange = minIndex <= -i && -i <= maxIndex;
			child.gameObject.SetActive(inRange);
			if (inRange && onInitializeItem != null)
				onInitializeItem(child.gameObject, i, -i);
		}
	}
}
