using UnityEngine;

/// <summary>
/// Very simple example script showing how to equip a random item to the InvEquipment component when the object is clicked on.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		// Picks only from the first database in InvDatabase.list. An empty item list does nothing.
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;
		int maxQualities = 12;
		// Range 0..Count-1.
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];
		// The position in that list is used as the item ID here.
		InvGameItem gi = new InvGameItem(index, bi);
		gi.quality = (InvGameItem.Quality)Random.Range(0, maxQualities);
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(gi);
	}
}
