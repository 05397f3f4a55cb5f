// Stand-in of the NGUI plug-in: UIGrid, which lays its active children out in cells, row by row,
// maxPerLine to a row (0: one row).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;
	public bool animateSmoothly = false;
	// When set, the children are laid out in this order instead of the hierarchy's.
	public System.Comparison<Transform> onCustomSort;

	void Start()
	{
		Reposition();
	}

	/// <summary>The active children, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		if (onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	/// <summary>Lays the other children out without this one; the caller detaches or destroys it.</summary>
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (!list.Remove(t)) return false;
		LayOut(list);
		return true;
	}

	public void Reposition()
	{
		LayOut(GetChildList());
	}

	void LayOut(List<Transform> list)
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
