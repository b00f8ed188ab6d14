using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Example script showing how to create a random item and adding it to an item equipment script.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
    public InvEquipment equipment;

    void OnClick ()
    {
        if (equipment == null) return;

        // Picks only from the first database list.
        List<InvBaseItem> items = InvDatabase.list[0].items;

        if (items.Count == 0) return;

        int qualityCount = 12;

        // The int overload excludes items.Count, so the index is always valid.
        int index = Random.Range(0, items.Count);
        InvBaseItem item = items[index];

        // The list index is passed as the item id.
        InvGameItem gi = new InvGameItem(index, item);
        gi.quality = (InvGameItem.Quality)Random.Range(0, qualityCount);
        gi.itemLevel = NGUITools.RandomRange(item.minItemLevel, item.maxItemLevel);
        equipment.Equip(gi);
    }
}
