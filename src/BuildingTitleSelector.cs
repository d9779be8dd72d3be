/*
 * On click, asks the UnitSelector found on the UI holder object to select target.
 */
using UnityEngine;

public class BuildingTitleSelector : MonoBehaviour 
{
	public GameObject target;
	private UnitSelector selector;


	// Use this for initialization
	void Start () 
	{
		selector = GameObject.Find( Consts.NAME_UI_HOLDER ).GetComponent<UnitSelector>( );
	}
	
	void OnClick( )
	{
		selector.SelectGameObject( target );
	}
}
