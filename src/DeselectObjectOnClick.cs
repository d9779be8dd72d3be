/*
 * On click, deselects through the assigned UnitSelector, then hides this widget.
 */
using UnityEngine;

public class DeselectObjectOnClick : MonoBehaviour 
{
	public UnitSelector selector;

	void OnClick( )
	{
		selector.OnDeselectCurrent( );
		gameObject.SetActive( false );
	}
}
