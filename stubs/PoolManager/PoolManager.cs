// Stand-in for PathologicalGames' PoolManager: a small working replacement that spawns copies, without recycling.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        private readonly List<Transform> spawned = new List<Transform>();

        public string poolName;
        public Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        private void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            // Each call instantiates a fresh copy in this stub, unlike PoolManager, which reuses
            // despawned instances of the prefab when it has them.
            var instance = (Transform)Instantiate(prefab);
            instance.position = position;
            instance.localRotation = rotation;
            instance.parent = transform;
            spawned.Add(instance);
            return instance;
        }

        public Transform Spawn(string prefabName, Vector3 position, Quaternion rotation)
        {
            return Spawn(prefabs[prefabName], position, rotation);
        }

        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 position, Quaternion rotation)
        {
            return Spawn(prefab.transform, position, rotation).GetComponent<ParticleSystem>();
        }

        public bool IsSpawned(Transform instance)
        {
            return spawned.Contains(instance);
        }
    }
}
