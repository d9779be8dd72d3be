/*
 * Saves the current settings when this widget is clicked.
 */
using UnityEngine;

public class ClickSettingsApplier : MonoBehaviour {

	void OnClick()
	{
		AppState.Instance.settings.DoSave();
	}
}
