/*
 * When clicked, sends the message named action to target, passing unitName.
 */
using UnityEngine;

public class ProductionUnitButton : MonoBehaviour
{
    public GameObject target;
    public string action;
    public string unitName;

    void OnClick()
    {
        target.SendMessage(action, unitName);
    }
}
