/*
 * Builds the items listed in itemIDs from InvDatabase when the scene starts, gives each a random
 * quality and level, equips them on this object's InvEquipment and then removes this component.
 */
using UnityEngine;

/// <summary>
/// Example script showing how to create items and adding them to an item fequipment script.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
    public int[] itemIDs;

    void Start ()
    {
        if (itemIDs != null && itemIDs.Length > 0)
        {
            InvEquipment inv = GetComponent<InvEquipment>();

            // An InvEquipment is added when none is present, so equipping always has a target.
            if (inv == null)
                inv = gameObject.AddComponent<InvEquipment>();

            int qualityCount = 12;

            for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
            {
                int id = itemIDs[i];
                InvBaseItem item = InvDatabase.FindByID(id);

                if (item != null)
                {
                    InvGameItem gi = new InvGameItem(id, item);
                    // Integer Random.Range excludes its upper bound, so the quality index is 0 to
                    // 11.
                    gi.quality = (InvGameItem.Quality)Random.Range(0, qualityCount);
                    gi.itemLevel = NGUITools.RandomRange(item.minItemLevel, item.maxItemLevel);
                    inv.Equip(gi);
                }
                else Debug.LogWarning("Can't resolve the item ID of " + id);
            }
        }

        // Runs even when the list is empty; only this component is destroyed.
        Destroy(this);
    }
}
