/*
 * Keeps at most one selected object: selecting sends OnDeselect to the previous one first, then
 * OnSelect to the new one.
 */
using UnityEngine;

public class UnitSelector : MonoBehaviour
{
    private GameObject selected;

    public void SelectGameObject(GameObject go)
    {
        OnDeselectCurrent();
        selected = go;
        selected.SendMessage("OnSelect");
    }

    public void OnDeselectCurrent()
    {
        if (selected != null)
        {
            selected.SendMessage("OnDeselect");
            selected = null;
        }
    }
}
