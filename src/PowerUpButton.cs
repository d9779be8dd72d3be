/*
 * Toggles a booster before a level by reserving its cost against the player's points. Selecting it
 * needs the points, minus those already reserved, to cover value; otherwise the click is forwarded
 * to the shop button when that button is active. Populate shows the highlight to match selected.
 */
using UnityEngine;

public class PowerUpButton : MonoBehaviour {

    public GameObject shopButton;
    public string id;
    public int value;
    public bool selected;

    public GameObject selectedBackground;

	// Use this for initialization
	void Start () {
	    Populate();
	}
	
    void OnClick()
    {
        if (selected)
        {
            AppState.Instance.reservedPoints -= value;
            AppState.Instance.appliedBoosters.Remove(id);
            selected = !selected;
        }
        else if (AppState.Instance.settings.points - AppState.Instance.reservedPoints >= value)
        {
            // E.g. 100 points with 70 reserved leaves 30, so a booster costing 40 is refused.
            AppState.Instance.reservedPoints += value;
            AppState.Instance.appliedBoosters.Add(id);
            selected = !selected;
        }
        else if (shopButton.activeSelf)
        {
            shopButton.SendMessage("OnClick");
        }
        Populate();
    }

    void Populate()
    {
        if (selected)
        {
            selectedBackground.SetActive(true);
        }
        else
        {
            selectedBackground.SetActive(false);
        }

    }
    public void Revert()
    {
        if (selected)
        {
            AppState.Instance.appliedBoosters.Remove(id);
            selected = false;
            Populate();
        }
    }
}
