/*
 * Creates a floating text label that follows this object. The label is placed under the UI root
 * object and removed after stayDuration seconds by a coroutine running on this component.
 */
using System.Collections;
using UnityEngine;

public class HudTextProvider : MonoBehaviour
{
    public void Add(string text, Color color, float stayDuration)
    {
        // The label is named "HudText", which is the name Program's PrintHudTexts looks for under
        // the UI root.
        var hudText = new GameObject("HudText");
        var label = hudText.AddComponent<UILabel>();
        label.text = text;
        label.color = color;
        hudText.AddComponent<UIFollowTarget>().target = transform;
        hudText.transform.parent = GameObject.Find(Consts.NAME_UI_HOLDER).transform;
        hudText.transform.localScale = new Vector3(1, 1, 1);
        StartCoroutine(DestroyLater(hudText, stayDuration));
    }

    private IEnumerator DestroyLater(GameObject hudText, float delay)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(delay);
        Destroy(hudText);
    }
}
