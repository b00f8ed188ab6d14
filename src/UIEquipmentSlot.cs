using UnityEngine;

/// <summary>
/// Equipment slot acts as both a container for items, and as an item itself.
/// The item can be picked up, dragged around, and swapped with another item.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	/// <summary>
	/// Reference to the equipment that's going to be modified.
	/// </summary>

	public InvEquipment equipment;

	/// <summary>
	/// Slot from the equipment that this UI Slot will be manipulating.
	/// </summary>

	public InvBaseItem.Slot slot;

	/// <summary>
	/// Get a reference to the observed item.
	/// </summary>

	protected override InvGameItem observedItem
	{
		// Without equipment the slot shows as empty.
		get { return (equipment != null) ? equipment.GetItem(slot) : null; }
	}

	/// <summary>
	/// Get the item from the equipment that will be replaced with another one.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the offered item is handed back unchanged, so nothing is swapped.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
