/*
 * Destroys its own game object when clicked, removing the widget.
 */
using UnityEngine;

public class ClickWidgetDestroyer : MonoBehaviour
{
	void OnClick()
	{
		Destroy(gameObject);
	}
}
