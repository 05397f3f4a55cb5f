using UnityEngine;

/// <summary>
/// Simple example script showing how to equip items into the InvEquipment component.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// Even with no IDs the script still destroys itself below.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			// Added on demand, so the script works on objects without equipment.
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// The integer upper bound is exclusive, so quality falls in 0..11.
			int maxQualities = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem gi = new InvGameItem(id, bi);
					// Randomize the item quality
					gi.quality = (InvGameItem.Quality)Random.Range(0, maxQualities);
					// Randomize the item level
					gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(gi);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// Since we're using it only once, delete this script entirely
		Destroy(this);
	}
}
