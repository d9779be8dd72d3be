// Stand-in for NGUI's widgets: a small working replacement with the members the scripts use.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public Color color = new Color(1, 1, 1);
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        onClick.ForEach(x => x.Execute());
    }
}

// A method on a target, as the inspector's click lists hold it.
public class EventDelegate
{
    private readonly MonoBehaviour target;
    private readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    internal void Execute()
    {
        EngineHost.Call(target, methodName);
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float progress;

    public float value
    {
        get { return progress; }
        set { progress = Mathf.Clamp(value, 0f, 1f); }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIGrid : MonoBehaviour
{
    public float cellHeight = 40f;

    // Puts the active children in one column, a cell apart.
    public void Reposition()
    {
        var row = 0;
        foreach (var child in transform.Cast<Transform>().Where(x => x.gameObject.activeSelf))
        {
            child.position = transform.position - new Vector3(0, cellHeight * row++, 0);
        }
    }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;

    private void Update()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}

public class RealTime : MonoBehaviour
{
    // Frame time that Time.timeScale does not scale.
    public static float deltaTime { get; internal set; }
}

public static class UICamera
{
    // Delivers a click as NGUI does: OnClick to the clicked object, none where its UIButton is disabled.
    public static void Click(GameObject target)
    {
        var button = target.GetComponent<UIButton>();
        if (button == null || button.isEnabled)
        {
            target.SendMessage("OnClick");
        }
    }
}
