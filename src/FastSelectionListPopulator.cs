/*
 * Rebuilds the building quick-select list: each Populate destroys the previous items and then
 * creates one item per building in buildingsHolded, under the grid. Each item points at its
 * building and shows the building's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastSelectionListPopulator : MonoBehaviour
{
    public List<GameObject> buildingsHolded = new List<GameObject>();
    public UIGrid grid;
    public GameObject itemPrefab;

    private List<GameObject> items = new List<GameObject>();

    public void Populate()
    {
        foreach (var item in items)
        {
            // Destroy takes effect only at the end of the frame, so detaching first keeps old
            // items out of grid.Reposition.
            item.transform.parent = null;
            Destroy(item);
        }
        items.Clear();

        foreach (var building in buildingsHolded)
        {
            var item = (GameObject)Instantiate(itemPrefab);
            item.transform.parent = grid.transform;
            item.transform.localScale = new Vector3(1, 1, 1);
            item.GetComponent<BuildingTitleSelector>().target = building;
            // Label text comes from the building's own BuildingInfoDisplayer, given its special
            // type.
            item.transform.FindChild("Label").GetComponent<UILabel>().text = building.GetComponent<BuildingInfoDisplayer>().GetBuildingName(building.GetComponent<BuildingSpecialType>().type);
            items.Add(item);
        }
        // Reposition runs once, after all items are added.
        grid.Reposition();
    }
}
