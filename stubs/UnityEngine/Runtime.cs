// Stand-in for the Unity 4 engine (UnityEngine): time, assets, physics and navigation on a flat, walkable world.
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; internal set; }

        public static float timeScale = 1f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Application
    {
        public static string persistentDataPath = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data")).FullName;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
    }

    public class Rigidbody : Component
    {
    }

    public class Collider : Component
    {
        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }
    }

    public static class Physics
    {
        // Layer masks are not modelled.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Only each object's position is tested, not its collider's extent, and only its first
            // Collider is returned, unlike Unity.
            return EngineHost.objects.Where(x => x.ActiveInHierarchy && Vector3.Distance(x.transform.position, position) <= radius)
                .Select(x => x.GetComponent<Collider>()).Where(x => x != null).ToArray();
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the sampled point itself, where Unity returns false when no
            // NavMesh lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        private Vector3 target;

        public int avoidancePriority = 50;
        public float speed = 3.5f;
        public bool hasPath;

        public Vector3 destination
        {
            get { return target; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 value)
        {
            target = value;
            hasPath = true;
            return true;
        }

        private void Update()
        {
            if (hasPath)
            {
                var offset = target - transform.position;
                var distance = Vector3.Distance(target, transform.position);
                var step = speed * Time.deltaTime;
                transform.position = step >= distance ? target : transform.position + offset * (step / distance);
                hasPath = step < distance;
            }
        }
    }
}
