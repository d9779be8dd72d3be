/*
 * Hides this widget's own GameObject whenever it is clicked.
 */
using UnityEngine;

public class ClickWidgetDeactivator : MonoBehaviour 
{
	void OnClick( )
	{
		gameObject.SetActive( false );
	}
}
