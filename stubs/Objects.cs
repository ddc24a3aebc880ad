// Stand-in for Unity's scene objects (UnityEngine): objects, components, transforms and behaviours, and
// the few members through which the host plays the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>False for null and for destroyed objects.</summary>
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        /// <summary>The components of type T on the scene's active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();

        /// <summary>Removes a component from its object, or an object from the scene, at once.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.Remove(component);
            }
            else if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                gameObject.components.ForEach(c => c.destroyed = true);
                GameObject.scene.Remove(gameObject);
            }
            if ((object)obj != null)
            {
                obj.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            scene.Add(this);
        }

        /// <summary>The host's view of the loaded scene: every object in it, in creation order.</summary>
        public static IReadOnlyList<GameObject> all => scene;

        /// <summary>Unloads the scene, as the host does before it builds one.</summary>
        public static void NewScene() => scene.Clear();

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>This object's first, then its children's, depth first.</summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>Turning an object off calls OnDisable on its behaviours.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf && !value)
            {
                SendMessage("OnDisable");
            }
            activeSelf = value;
        }

        /// <summary>Calls the method, private ones included, on each behaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                Call(behaviour, methodName, value == null ? new object[0] : new[] { value });
            }
        }

        internal void Remove(Component component)
        {
            if (component is MonoBehaviour && activeInHierarchy)
            {
                Call(component, "OnDisable", new object[0]);
            }
            components.Remove(component);
        }

        static void Call(Component target, string methodName, object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Keeps the world position and rotation, which children don't follow; the local position is
    /// read through the parent, and only a change of scale moves the children.</summary>
    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 scale = Vector3.one;

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        /// <summary>Children keep their local position, so they move with the scale.</summary>
        public Vector3 localScale
        {
            get => scale;
            set
            {
                Vector3[] local = children.Select(c => InverseTransformPoint(c.position)).ToArray();
                scale = value;
                for (int i = 0; i < local.Length; i++)
                {
                    children[i].position = TransformPoint(local[i]);
                }
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 localPosition => parent == null ? position : parent.InverseTransformPoint(position);
        public int childCount => children.Count;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>The world pose is kept either way, as this stand-in keeps no local one.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(localScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <summary>Runs the routine to its first yield; the host steps it on from there.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
            return new Coroutine();
        }

        /// <summary>The host's step, once a frame, of every routine still running.</summary>
        public void StepCoroutines()
        {
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
        }
    }

    public class Coroutine
    {
    }

    public class WaitForEndOfFrame
    {
    }
}
