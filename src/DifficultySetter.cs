/*
 * On click, stores the chosen difficulty in the shared AppState instance.
 */
using UnityEngine;

public class DifficultySetter : MonoBehaviour 
{
	public LevelDifficulty difficultyToSet;

	void OnClick( )
	{
		AppState.Instance.currentLevelDifficulty = difficultyToSet;
	}
}
