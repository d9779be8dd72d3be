/*
 * Rebuilds the production list: destroys the previous buttons, then makes one button per unit
 * prefab. Each button is set to send action with the unit's name to target, and is labelled with
 * the name and mineralsConsumed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductionListInfoPopulator : MonoBehaviour
{
    public GameObject target;
    public string action;
    public List<Transform> units;
    public UIGrid grid;
    public GameObject itemPrefab;

    private List<GameObject> items = new List<GameObject>();

    public void Populate()
    {
        foreach (var item in items)
        {
            // Detached before Destroy, which takes effect only at the end of the frame, so
            // grid.Reposition ignores old buttons.
            item.transform.parent = null;
            Destroy(item);
        }
        items.Clear();

        foreach (var unit in units)
        {
            var item = (GameObject)Instantiate(itemPrefab);
            item.transform.parent = grid.transform;
            item.transform.localScale = new Vector3(1, 1, 1);
            var button = item.GetComponent<ProductionUnitButton>();
            button.target = target;
            button.action = action;
            button.unitName = unit.name;
            // For example, the Soldier prefab gives "Soldier 50".
            item.transform.FindChild("Label").GetComponent<UILabel>().text = unit.name + " " + unit.GetComponent<UnitStats>().mineralsConsumed;
            items.Add(item);
        }
        grid.Reposition();
    }
}
