/*
 * Gives each enemy unit a destination when it asks for orders. Units call RequestOrders, which
 * queues them and starts the passOrders coroutine if it is not already running. The coroutine
 * drains the queue a fixed number of units per frame and hands each live pooled unit to passOrder.
 * passOrder sends units near the player base to roam around it, sends a random share straight to
 * the base, and otherwise scores every point of interest with its WeightHolder and picks the best
 * one. reportPointToHive and unreportPointToHive keep pointsOfInterest and pointsWeights in step,
 * and Start seeds both with playerBase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class HiveMind : MonoBehaviour
{
    public GameObject playerBase;
    /// <summary>
    /// Caches the per-building factors used to score a point of interest. They are read once at
    /// construction, so they stay fixed until reportPointToHive replaces the holder.
    /// </summary>
    public class WeightHolder
    {
        private GameObject building;
        public float unitPresence;
        public float specialBuildingMult;
        public WeightHolder(GameObject building)
        {
            this.building = building;
            PreCalculateWeight();
        }
        public void PreCalculateWeight()
        {
            var state = building.GetComponent<BuildingState>();
            var specialType = building.GetComponent<BuildingSpecialType>();
            // Positive when more units than enemy units are inside; e.g. 3 units and 5 enemy units
            // give -2.
            unitPresence = state.unitsInsideBuilding.Count - state.enemyUnitsInsideBuilding.Count;
            // A type with no case here leaves specialBuildingMult unchanged, which is 0 for a new
            // holder.
            switch (specialType.type)
            {
                case BuildingSpecialType.Type.NONE:
                    specialBuildingMult = 0.6f;
                    break;
                case BuildingSpecialType.Type.CIV_WAREHOUSE:
                    specialBuildingMult = 1;
                    break;
                case BuildingSpecialType.Type.CIV_LIVING:
                    specialBuildingMult = 0.8f;
                    break;
                case BuildingSpecialType.Type.CIV_FACTORY:
                    specialBuildingMult = 0.8f;
                    break;
                case BuildingSpecialType.Type.ALLY_MAIN:
                    specialBuildingMult = 1.1f;
                    break;
                case BuildingSpecialType.Type.ALLY_BARRACKS:
                    specialBuildingMult = 1;
                    break;
                case BuildingSpecialType.Type.ALLY_DEPO:
                    specialBuildingMult = 1;
                    break;
            }
        }
        public float GetDistance(GameObject decider)
        {
            return Vector3.Distance(building.transform.position, decider.transform.position);
        }
        public float CalculateWeightForUnit(GameObject decider, float maxDistance, float  distance)
        {
            // Scales distance so the farthest point scores 0 and nearer ones approach 1; with a
            // max of 40, a point 10 away gives 0.75.
            var toDistance = 1- (distance / maxDistance);
            return unitPresence * Consts.HIVE_UNITS_WEIGHT + specialBuildingMult * Consts.HIVE_TYPE_WEIGHT + toDistance * Consts.HIVE_DISTANCE_WEIGHT;
        }
    };
    public float percentToSendToMainBase = 0.2f;
    bool sendingCommands = false;
    public List<GameObject> slavesNeedCommand = new List<GameObject>();
    public List<GameObject> pointsOfInterest = new List<GameObject>();
    /// <summary>
    /// Keyed by the same objects as pointsOfInterest; passOrder looks up every listed point here,
    /// so each one needs an entry.
    /// </summary>
    public Dictionary<GameObject, WeightHolder> pointsWeights = new Dictionary<GameObject, WeightHolder>();
    void Start()
    {
        pointsOfInterest.Add(playerBase);
        var holder = new WeightHolder(playerBase);
        pointsWeights.Add(playerBase, holder);
    }

    public void RequestOrders(GameObject slave)
    {
        if (!slavesNeedCommand.Contains(slave))
        {
            slavesNeedCommand.Add(slave);
            if (!sendingCommands)
            {
                StartCoroutine("passOrders");
            }
        }

    }

    IEnumerator passOrders()
    {
        sendingCommands = true;
        var count = 0;
        while (slavesNeedCommand.Count > 0)
        {
            count++;
            var slave = slavesNeedCommand[0];
            // Units that were destroyed or are no longer spawned in the enemy pool get no orders
            // but are still dequeued.
            if (slave != null && PoolManager.Pools[Consts.POOL_ENEMIES].IsSpawned(slave.transform))
            {
                passOrder(slave);
            }
            slavesNeedCommand.RemoveAt(0);
            // Every dequeued unit counts, skipped ones included; after HIVE_UNIS_AT_ONCE of them
            // the coroutine waits a frame.
            if (count == Consts.HIVE_UNIS_AT_ONCE)
            {
                count = 0;
                yield return null;
            }
        }
        sendingCommands = false;
    }

    void passOrder(GameObject slave)
    {
        if (!slave.activeSelf)
        {
            return;
        }
        var hiveUnit = slave.GetComponent<HiveUnit>();
        var chance = UnityEngine.Random.Range(0f, 1f);
        // Units already within 1.2 times the spawn radius of the base roam around it instead of
        // travelling.
        if (Vector3.Distance(
            playerBase.transform.position, slave.transform.position
            ) < Consts.DEFAULT_SPAWN_RADIUS*1.2f)
        {
            hiveUnit.destination = playerBase.transform.position;
            hiveUnit.roamRadius = Consts.DEFAULT_SPAWN_RADIUS;
            hiveUnit.behaviour = HiveUnit.HiveBehaviour.ROAMING_TERRITORY;
        }
        else if (chance < percentToSendToMainBase || pointsOfInterest.Count == 0)
        {
            // Taken with probability percentToSendToMainBase (0.2 by default), or when there are
            // no points to choose from.
            hiveUnit.destination = playerBase.transform.position;
            hiveUnit.behaviour = HiveUnit.HiveBehaviour.MOVES_TO_PLACE;
        }
        else
        {
            var distances = new List<KeyValuePair<GameObject, float>>();
            var maxDistance = 0f;
            foreach (var point in pointsOfInterest)
            {
                var weightHolder = pointsWeights[point];
                var distance = weightHolder.GetDistance(slave);
                maxDistance = Mathf.Max(distance, maxDistance);
                distances.Add(new KeyValuePair<GameObject, float>(point, distance));
            }
            // Sorting by ascending distance makes the nearest point the default. Because the loop
            // below replaces only on a strictly greater weight, the nearer point also wins ties.
            distances.Sort(
                delegate(KeyValuePair<GameObject, float> item1, KeyValuePair<GameObject, float> item2)
                {
                    return item1.Value.CompareTo(item2.Value);
                }
            );
            // Starting at 0 means the nearest point is kept if no point scores above 0.
            var maxWeight = 0f;
            var chosenPlace = distances[0].Key;
            foreach (var place in distances)
            {
                var weightHolder = pointsWeights[place.Key];
                var weight = weightHolder.CalculateWeightForUnit(slave, maxDistance, place.Value);
                if (weight > maxWeight)
                {
                    chosenPlace = place.Key;
                    maxWeight = weight;
                }
            }
            hiveUnit.behaviour = HiveUnit.HiveBehaviour.MOVES_TO_PLACE;
            hiveUnit.destination = chosenPlace.transform.position;
        }
        hiveUnit.ContinueDeeds();
    }

    public void reportPointToHive(GameObject reportedGameObject)
    {
        // The base is registered in Start and is never re-added or removed by these calls.
        if (reportedGameObject == playerBase)
        {
            return;
        }
        if (!pointsOfInterest.Contains(reportedGameObject))
        {
            pointsOfInterest.Add(reportedGameObject);
        }

        // The holder is replaced on every report, so reporting a known point again refreshes its
        // cached weights.
        var holder = new WeightHolder(reportedGameObject);
        pointsWeights.Remove(reportedGameObject);
        pointsWeights.Add(reportedGameObject, holder);
    }

    public void unreportPointToHive(GameObject reportedGameObject)
    {
        if (reportedGameObject == playerBase)
        {
            return;
        }
        pointsOfInterest.Remove(reportedGameObject);
        pointsWeights.Remove(reportedGameObject);
    }
}
