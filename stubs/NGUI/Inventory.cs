// Replaces NGUI's inventory example classes, which no registry serves: written from the calls of
// EquipItems, EquipRandomItem, UIEquipmentSlot, UIStorageSlot and InvAttachmentPoint.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Chest, Hips, LeftHand, RightHand }

	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;

	/// <summary>The model hung on the attachment point of the item's slot.</summary>
	public GameObject attachment;
}

public class InvGameItem
{
	public enum Quality { Broken, Cracked, Worn, Plain, Sound, Solid, Fine, Superb, Rare, Heroic, Mythic, Legendary }

	public readonly InvBaseItem baseItem;
	public Quality quality = Quality.Plain;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem baseItem)
	{
		this.baseItem = baseItem;
	}
}

public class InvDatabase : MonoBehaviour
{
	/// <summary>The scene's databases, in the order they were enabled.</summary>
	public static readonly List<InvDatabase> list = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>An ID counts through the items of every database in turn; null when none has it.</summary>
	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
		{
			if (id >= 0 && id < db.items.Count) return db.items[id];
			id -= db.items.Count;
		}
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip(InvGameItem item) { return Replace(item.baseItem.slot, item); }

	/// <summary>
	/// Puts the item in the slot and hangs its model on the slot's attachment points below; returns
	/// the previous item. An item made for another slot is handed back.
	/// </summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot) return item;
		InvGameItem previous = GetItem(slot);
		mItems[slot] = item;
		foreach (InvAttachmentPoint point in GetComponentsInChildren<InvAttachmentPoint>())
			if (point.slot == slot) point.Attach(item != null ? item.baseItem.attachment : null);
		return previous;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		mItems.TryGetValue(slot, out item);
		return item;
	}
}

public class UIItemStorage : MonoBehaviour
{
	readonly List<InvGameItem> mItems = new List<InvGameItem>();

	public InvGameItem GetItem(int slot) { return slot < mItems.Count ? mItems[slot] : null; }

	public InvGameItem Replace(int slot, InvGameItem item)
	{
		while (mItems.Count <= slot) mItems.Add(null);
		InvGameItem previous = mItems[slot];
		mItems[slot] = item;
		return previous;
	}
}

public abstract class UIItemSlot : MonoBehaviour
{
	/// <summary>The item held by the cursor.</summary>
	static InvGameItem mDraggedItem;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	/// <summary>Swaps the slot's item with the one held by the cursor.</summary>
	void OnClick()
	{
		if (mDraggedItem != null || observedItem != null) mDraggedItem = Replace(mDraggedItem);
	}
}

public static class NGUITools
{
	/// <summary>Both ends included.</summary>
	public static int RandomRange(int min, int max) { return Random.Range(min, max + 1); }
}
