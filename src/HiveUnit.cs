/*
 * Drives an enemy's navigation: whenever the agent has no path, it chooses the next destination
 * from its behaviour. MOVES_TO_PLACE heads for destination, and ROAMING_TERRITORY picks random
 * points around it.
 */
using UnityEngine;

public class HiveUnit : MonoBehaviour
{
    public enum HiveBehaviour
    {
        NONE,
        ROAMING_TERRITORY,
        MOVES_TO_PLACE
    }

    public HiveBehaviour behaviour;
    public Vector3 destination;
    public float roamRadius;

    private NavMeshAgent agent;

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    void Update()
    {
        // With behaviour NONE no destination is set, so ContinueDeeds is tried again every frame.
        if (!agent.hasPath)
        {
            ContinueDeeds();
        }
    }

    public void RegisterInWaveTargets()
    {
        // Looks up the Game object by name and asks its HiveMind for orders for this unit.
        GameObject.Find(Consts.NAME_GAME).GetComponent<HiveMind>().RequestOrders(gameObject);
    }

    public void ContinueDeeds()
    {
        switch (behaviour)
        {
            case HiveBehaviour.MOVES_TO_PLACE:
                agent.SetDestination(destination);
                break;
            case HiveBehaviour.ROAMING_TERRITORY:
                // A random point within roamRadius of destination on the ground plane. The
                // circle's y becomes z, so a radius of 10 gives offsets of up to 10 in x and z.
                var offset = Random.insideUnitCircle * roamRadius;
                agent.SetDestination(destination + new Vector3(offset.x, 0, offset.y));
                break;
        }
    }
}
