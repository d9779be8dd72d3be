// Stand-in for the Unity 4 engine's player loop: the host's part, which Unity has no public name for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frameCount;

        // Runs one frame of the given length: pending Starts, Updates, coroutines, then destruction.
        public static void RunFrame(float length)
        {
            frameCount++;
            // The length is not capped by Time.maximumDeltaTime the way Unity caps deltaTime, so
            // one long frame moves time by all of it.
            Time.deltaTime = length * Time.timeScale;
            Time.now += Time.deltaTime;
            RealTime.deltaTime = length;
            foreach (var component in LiveComponents().Where(x => !x.started).ToList())
            {
                component.started = true;
                Call(component, "Start");
            }
            foreach (var component in LiveComponents().Where(x => x.started).ToList())
            {
                if (IsLive(component))
                {
                    Call(component, "Update");
                }
            }
            foreach (var routine in routines.ToList())
            {
                // A routine whose owner is inactive waits here and resumes once the owner is
                // active again, whereas Unity stops a coroutine for good when its object is
                // deactivated.
                if (routine.frame < frameCount && Time.now >= routine.until - 0.0001 && IsLive(routine.owner))
                {
                    Step(routine);
                }
            }
            foreach (var obj in pendingDestroy.ToList())
            {
                Remove(obj);
            }
            pendingDestroy.Clear();
            routines.RemoveAll(x => x.owner.destroyed);
        }

        // Drops every object, for a new scene or test.
        public static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            Time.timeScale = 1f;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (!methods.TryGetValue((type, name), out method))
            {
                for (var t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        // Calls the component's method of that name, with the value where it takes one; null where it has none.
        internal static object Call(Component component, string name, object value = null)
        {
            var method = FindMethod(component.GetType(), name);
            return method == null ? null : method.Invoke(component, method.GetParameters().Length == 1 ? new[] { value } : null);
        }

        private static IEnumerable<Component> LiveComponents()
        {
            return objects.Where(x => x.ActiveInHierarchy).SelectMany(x => x.components).Where(x => x.awoken);
        }

        private static bool IsLive(Component component)
        {
            return !component.destroyed && component.gameObject.ActiveInHierarchy;
        }

        private static void Step(Routine routine)
        {
            routine.frame = frameCount;
            routine.until = 0;
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
            }
            else if (routine.body.Current is WaitForSeconds)
            {
                routine.until = Time.now + ((WaitForSeconds)routine.body.Current).seconds;
            }
        }

        private static void Remove(Object obj)
        {
            var component = obj as Component;
            if (component != null)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)obj;
            foreach (Transform child in gameObject.transform)
            {
                Remove(child.gameObject);
            }
            gameObject.destroyed = true;
            gameObject.components.ForEach(x => x.destroyed = true);
            gameObject.transform.parent = null;
            objects.Remove(gameObject);
        }
    }
}
