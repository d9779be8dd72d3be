/*
 * Spawns one wave of enemies around this point, then destroys itself. On Start a coroutine walks
 * the creep list and spawns each monster at a random spot within radius, waiting spawnDelay
 * between spawns. Further spawns are held while more than MAX_ENEMIES_ON_SPAWN enemies are nearby.
 * The generator's currentWaveUnits is raised while the wave runs and lowered when it ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using PathologicalGames;

public class WavePointManager : MonoBehaviour {

    [Serializable]
    public class WaveObjectDescription
    {
        public GameObject monsterPrefab;
        public int monsterCount;
    }


    /// <summary>
    /// Spawning pauses while the count of enemy colliders within radius is above this, so up to
    /// five may stay near the point.
    /// </summary>
    public const int MAX_ENEMIES_ON_SPAWN = 5;

    public List<WaveObjectDescription> creeps;
    public float radius = 20.0f;
    public int rank;
    public int wave;
    public EnemyWavesGenerator wavesGenerator;
    public GameObject spawnDisplay;
    public float spawnDelay = 2.5f;



    // Use this for initialization
    void Start () {
	    StartCoroutine("GenerateWave");
	}

    IEnumerator GenerateWave()
    {
        wavesGenerator.currentWaveUnits++;
        spawnDisplay.SetActive(true);
        foreach (WaveObjectDescription creep in creeps)
        {
            int size = creep.monsterCount;
            for (int i = 0; i < size; i++)
            {
                var randomCircle = UnityEngine.Random.insideUnitCircle * radius;
                var spawnPosition = transform.position + new Vector3(randomCircle.x, 0, randomCircle.y);
                NavMeshHit hit;
                // Snaps the point to the nearest road or ground NavMesh position within radius. If
                // none is found, the raw random point is used.
                if (NavMesh.SamplePosition(spawnPosition, out hit, radius, Consts.NAV_MESH_ROAD_LAYER_MASK | Consts.NAV_MESH_GROUND_LAYER_MASK))
                {
                    spawnPosition = hit.position;
                }
                SpawnEnemy(spawnPosition, creep.monsterPrefab, rank);
                yield return new WaitForSeconds(spawnDelay);
                bool hasTooMuchEnemiesOnSpawn = true;
                while (hasTooMuchEnemiesOnSpawn)
                {
                    var hits = Physics.OverlapSphere(transform.position, radius, Consts.ENV_DATA_COLLIDER_MASK);
                    // Checked again every spawnDelay seconds until the area thins out.
                    if (hits.Where(x => x.rigidbody.gameObject.tag.CompareTo(Consts.TAG_ENEMY_UNIT) == 0).Count() > MAX_ENEMIES_ON_SPAWN)
                    {
                        yield return new WaitForSeconds(spawnDelay);
                    } 
                    else
                    {
                        hasTooMuchEnemiesOnSpawn = false;
                    }
                }
            }

        }
        spawnDisplay.SetActive(false);
        wavesGenerator.currentWaveUnits--;
        Destroy(gameObject);
    }

    public void SpawnEnemy(Vector3 position, GameObject enemy, int rank)
    {
        // Units come from a pool, so each field is set on every spawn. Speed varies by up to 10
        // percent either way. The integer Range excludes 100, so avoidance priorities fall between
        // 51 and 99.
        Transform unit = PoolManager.Pools[Consts.POOL_ENEMIES].Spawn(enemy.transform, position, Quaternion.identity);
        var hiveUnit = unit.GetComponent<HiveUnit>();
        hiveUnit.behaviour = HiveUnit.HiveBehaviour.NONE;
        hiveUnit.destination = position;
        var stats = unit.GetComponent<UnitStats>();
        stats.rank = rank;
        stats.speed *= UnityEngine.Random.Range(0.9f, 1.1f);
        hiveUnit.RegisterInWaveTargets();
        var agent = unit.GetComponent<NavMeshAgent>();
        agent.avoidancePriority = UnityEngine.Random.Range(51, 100);
    }
}
