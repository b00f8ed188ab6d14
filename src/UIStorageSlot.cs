using UnityEngine;

/// <summary>
/// Inventory slot acts as both a container for items, and as an item itself.
/// The item can be picked up, dragged around, and swapped with another item.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	/// <summary>
	/// Reference to the storage that's going to be modified.
	/// </summary>

	public UIItemStorage storage;

	/// <summary>
	/// Slot of interest.
	/// </summary>

	public int slot = 0;

	/// <summary>
	/// Get a reference to the item within the owner's inventory.
	/// </summary>

	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Get a reference to the item that will be replaced with another one.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item) { return (storage != null) ? storage.Replace(slot, item) : item; }
}
