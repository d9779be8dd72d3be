/*
 * Shows one level's image and name, then either the stars earned on it or its unlock progress,
 * depending on whether the player's bio points reach the level's requirement. Clicking it checks
 * the requirement again; if met, it stores the level as current and sends OnLevelSelected to the
 * handler assigned by the list populator.
 */
using UnityEngine;

public class LevelInfoPopulator : MonoBehaviour {

	public AllLevelsHolder.LevelMeta levelMeta;
	public GameObject blockedBackground;
	public UI2DSprite background;
	public UILabel name;
	public GameObject handler;
	public GameObject starOne;
	public GameObject starTwo;
	public GameObject starThree;
	public GameObject starUnlock;
	public UILabel labelUnlock;

	// Use this for initialization
	void Start () {
		background.sprite2D = levelMeta.image;
		name.text = levelMeta.name;
		// Everything optional is hidden first, so only the elements for the branch taken below end
		// up visible.
		hideBaseElements();
		var points = AppState.Instance.settings.GetBioPoints();
		// The requirement is inclusive: with 30 needed and 30 held the level is unlocked.
		var unlocked = levelMeta.bioPointsToUnlock <= points;
		if(unlocked){
			var value = AppState.Instance.settings.GetMaxBioPointsForLevel(levelMeta.sceneName);
			// Only values 1 to 3 light stars; any other value, such as 0, leaves all three hidden.
			if(value == 1){
				starOne.SetActive(true);
			}
			if(value == 2){
				starOne.SetActive(true);
				starTwo.SetActive(true);
			}
			if(value == 3){
				starOne.SetActive(true);
				starTwo.SetActive(true);
				starThree.SetActive(true);
			}
		}
		else{
			starUnlock.SetActive(true);
			labelUnlock.gameObject.SetActive(true);
			blockedBackground.SetActive(true);
			// Shows progress such as "12 / 30" for 12 points held of 30 needed.
			labelUnlock.text = "" + points + " / " + levelMeta.bioPointsToUnlock;
		}
	}
	
	void hideBaseElements () {
		starOne.SetActive(false);
		starTwo.SetActive(false);
		starThree.SetActive(false);
		starUnlock.SetActive(false);
		labelUnlock.gameObject.SetActive(false);
		blockedBackground.SetActive(false);
	}
	
	void OnClick () {
		// Points are read again at click time rather than reused from Start, so the check reflects
		// the current total.
		var points = AppState.Instance.settings.GetBioPoints();
		var unlocked = levelMeta.bioPointsToUnlock <= points;
		if(unlocked){
			AppState.Instance.currentLevel = levelMeta;
			handler.SendMessage("OnLevelSelected");
		}
	}
}
