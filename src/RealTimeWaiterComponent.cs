/*
 * Counts RealTime.deltaTime until waitTime is reached, then broadcasts broadcastMessage to this
 * object and its children. It then removes only this component, so it fires once.
 */
using UnityEngine;

public class RealTimeWaiterComponent : MonoBehaviour
{
    public float waitTime;
    public string broadcastMessage;

    private float timePassed;

    void Update()
    {
        timePassed += RealTime.deltaTime;
        if (timePassed >= waitTime)
        {
            gameObject.BroadcastMessage(broadcastMessage);
            Destroy(this);
        }
    }
}
