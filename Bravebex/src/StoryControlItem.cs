/*
 * Serializable name and sub-index pair used to look up a story control.
 */
using UnityEngine;

[System.Serializable]
public class StoryControlItem
{
	public string name;
	public int subidx;
}
