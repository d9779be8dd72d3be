// Stand-in for the Unity 4 engine (UnityEngine): objects, components and their messages, not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, so a destroyed object still differs from null, unlike Unity,
    /// where it compares equal to null.
    /// </summary>
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)original).gameObject;
            // The root of the copy keeps the exact name here, where Unity appends (Clone) to it.
            var copy = source.CloneTree(map);
            foreach (var pair in map.Where(x => x.Key is Component && !(x.Key is Transform)))
            {
                Serialization.CopyFields(pair.Key, pair.Value, map);
            }
            // The copy is always switched on, even when the original is inactive, while Unity
            // gives an inactive clone of an inactive original.
            copy.SetActive(true);
            return map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                EngineHost.pendingDestroy.Add(obj);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        public T GetComponent<T>() where T : class
        {
            return owner.GetComponent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            owner.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Returns nothing, while Unity's StartCoroutine returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineHost.StartCoroutine(this, routine);
        }

        public void StartCoroutine(string methodName, object value = null)
        {
            StartCoroutine((IEnumerator)EngineHost.Call(this, methodName, value));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            AttachComponent(new Transform());
            EngineHost.objects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool ActiveInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.ActiveInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (ActiveInHierarchy)
            {
                AwakeTree();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            AttachComponent(component);
            if (ActiveInHierarchy)
            {
                AwakeComponent(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return EngineHost.objects.FirstOrDefault(x => x.name == name && x.ActiveInHierarchy);
        }

        /// <summary>
        /// A message that no component declares is skipped silently, where Unity by default logs an
        /// error for a message with no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToList())
            {
                EngineHost.Call(component, methodName, value);
            }
        }

        public void BroadcastMessage(string methodName)
        {
            SendMessage(methodName);
            foreach (Transform child in transform)
            {
                child.gameObject.BroadcastMessage(methodName);
            }
        }

        internal void AttachComponent(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        private void AwakeTree()
        {
            foreach (var component in components.ToList())
            {
                AwakeComponent(component);
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.AwakeTree();
                }
            }
        }

        private static void AwakeComponent(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                EngineHost.Call(component, "Awake");
            }
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            copy.transform.localRotation = transform.localRotation;
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.AttachComponent(clone);
                map[component] = clone;
            }
            foreach (Transform child in transform)
            {
                child.gameObject.CloneTree(map).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Position is a plain field, so moving a parent leaves its children where they were,
        /// unlike Unity, where children follow.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public Transform FindChild(string name)
        {
            // Only direct children are matched, by exact name, while Unity also accepts a
            // slash-separated path here.
            return children.FirstOrDefault(x => x.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string name)
        {
        }
    }

    internal static class Serialization
    {
        // Copies what Unity serializes: public fields, with references into the copied tree re-pointed.
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized are copied too, which Unity skips.
                    if (!field.IsInitOnly && IsSerialized(field.FieldType))
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map));
                    }
                }
            }
        }

        private static bool IsSerialized(Type type)
        {
            if (type.IsArray)
            {
                return IsSerialized(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerialized(type.GetGenericArguments()[0]);
            }
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            Object mapped;
            // A null field of a plain serializable class stays null here, where Unity's copy gets
            // a fresh instance.
            if (value == null || type.IsValueType || value is string)
            {
                return value;
            }
            if (value is Object)
            {
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (type.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (var i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), type.GetElementType(), map), i);
                }
                return array;
            }
            if (value is IList)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                }
                return list;
            }
            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
