/*
 * Builds the level selection list by creating one entry from uiElement under grid for each level
 * in levelsHolder, giving each entry its level data and this object as its handler. When an entry
 * is picked, it calls OnLevelSelected here by message name, which swaps the selection screen for
 * nextScreen.
 */
using UnityEngine;

public class LevelInfoListPopulator : MonoBehaviour {

	public AllLevelsHolder levelsHolder;
	public GameObject grid;
	public GameObject uiElement;
	public GameObject levelSelectionObjects;
	public GameObject nextScreen;
	
	// Use this for initialization
	void Start () {
		levelsHolder.levels.ForEach(x => {
			var instance = (GameObject)Instantiate(uiElement);
			// Assigning parent keeps the world transform, so position and scale are reset
			// afterwards to place the entry cleanly inside the grid.
			instance.transform.parent = grid.transform;
			instance.transform.position = Vector3.zero;
			instance.transform.localScale = new Vector3(1f,1f,1f);
			var populator = instance.GetComponent<LevelInfoPopulator>();
			populator.levelMeta = x;
			populator.handler = this.gameObject;
		});
		// Runs once after every entry exists, so the grid lays them all out together.
		grid.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Only called by name through SendMessage from LevelInfoPopulator, so renaming it breaks
	/// selection without any compile error.
	/// </summary>
	void OnLevelSelected () {
		levelSelectionObjects.SetActive(false);
		nextScreen.SetActive(true);
	}
}
