/*
 * Fills a row of icon slots with the big icons of the units the player selected. It reads infantry
 * or vehicle names from app settings, depending on the vehicles flag. Slots past the selection
 * count are hidden.
 */
using System.Linq;
using UnityEngine;

public class SlotsPopulator : MonoBehaviour
{
    public int maxUnits;
    public UI2DSprite[] slots;
    public AllUnitsHolder allUnitsHolder;
    public bool vehicles;

    // Use this for initialization
    public void Start()
    {
        var selectedItems = vehicles ? AppState.Instance.settings.selectedVehicleUnitsNames : AppState.Instance.settings.selectedUnitsNames;

        // The loop runs maxUnits times, so slots must hold at least maxUnits entries. Selected
        // names beyond maxUnits are not shown.
        for (var i = 0; i < maxUnits; i++)
        {
            if (i >= selectedItems.Count)
            {
                slots[i].gameObject.SetActive(false);
            }
            else
            {
                slots[i].gameObject.SetActive(true);

                UnitStats stats;

                if (!vehicles)
                {
                    // First throws if no holder entry carries the saved name.
                    stats = allUnitsHolder.infantry.Where(x => x.name == selectedItems[i]).First().GetComponent<UnitStats>();
                }
                else
                {
                    stats = allUnitsHolder.vehicle.Where(x => x.name == selectedItems[i]).First().GetComponent<UnitStats>();
                }

                slots[i].sprite2D = stats.bigMainIcon;
            }
        }
    }
}
