// Stand-in of the NGUI plug-in: the example inventory (InvDatabase, InvBaseItem, InvGameItem,
// InvEquipment) that NGUI's example scripts EquipItems and EquipRandomItem use.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulder, Bracers, Boots, Trinket }

	public int id16;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	InvBaseItem mBaseItem;

	public InvGameItem(int id, InvBaseItem bi)
	{
		mBaseItem = bi;
	}

	public InvBaseItem baseItem { get { return mBaseItem; } }
}

/// <summary>A database of base items; an item's ID is (databaseID << 16) | id16.</summary>
public class InvDatabase : MonoBehaviour
{
	public static List<InvDatabase> list = new List<InvDatabase>();

	public int databaseID = 0;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	public static InvBaseItem FindByID(int id)
	{
		int dbID = id >> 16;
		int itemID = id & 0xFFFF;
		foreach (InvDatabase db in list)
		{
			if (db.databaseID != dbID) continue;
			foreach (InvBaseItem item in db.items)
				if (item.id16 == itemID) return item;
		}
		return null;
	}
}

/// <summary>What a character wears: one item a slot.</summary>
public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems = new InvGameItem[System.Enum.GetValues(typeof(InvBaseItem.Slot)).Length];

	/// <summary>Puts the item in its slot and returns what was there before.</summary>
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return null;
		int slot = (int)item.baseItem.slot;
		InvGameItem prev = mItems[slot];
		mItems[slot] = item;
		return prev;
	}
}
