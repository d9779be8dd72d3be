/*
 * Button that sets the global time scale to fastenValue when clicked.
 */
using UnityEngine;

public class TimeFastener : MonoBehaviour
{
    public UIButton button;
    public float fastenValue = 3f;
    public bool disableOnMatch = true;

    private void Awake()
    {
        button = GetComponent<UIButton>();
    }

    private void Update()
    {
        if (disableOnMatch)
        {
            // When disableOnMatch is set, the button is greyed out while that speed is already
            // active.
            button.isEnabled = !(Time.timeScale == fastenValue);
        }
    }

    private void OnClick()
    {
        Time.timeScale = fastenValue;
    }
}
