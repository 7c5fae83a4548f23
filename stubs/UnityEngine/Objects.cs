// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform and
// MonoBehaviour, with the members that src/ and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Equals is plain reference equality here, so a destroyed object is not Equal to null;
        /// Unity's Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void print(object message) => Console.WriteLine(message);

        /// <summary>Copies the object with its children and components; references inside the copy point at the copy's own parts.</summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = cloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    {
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object value = f.GetValue(c);
                            if (value is Object o && map.TryGetValue(o, out var mapped))
                            {
                                value = mapped;
                            }
                            f.SetValue(pair.Value, value);
                        }
                    }
                }
            }
            copy.transform.parent = parent;
            if (copy.activeInHierarchy)
            {
                copy.activate(true);
            }
            return (T)map[original];
        }

        static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            foreach (var child in source.transform.children)
            {
                cloneTree(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => Host.destroyQueue.Add((GameObject)obj);

        public static void DestroyImmediate(Object obj)
        {
            var go = (GameObject)obj;
            if (go.destroyed)
            {
                return;
            }
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyImmediate(child.gameObject);
            }
            if (go.activeInHierarchy)
            {
                go.activate(false);
            }
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    b.call("OnDestroy");
                }
                c.destroyed = true;
            }
            go.transform.parent = null;
            go.destroyed = true;
            Host.objects.Remove(go);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)attach(new Transform());
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                activate(!was);
            }
        }

        // For every behaviour whose object turns active or inactive in the hierarchy.
        internal void activate(bool on)
        {
            foreach (var c in components.ToArray())
            {
                (c as MonoBehaviour)?.activate(on);
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    child.gameObject.activate(on);
                }
            }
        }

        internal Component attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)attach((Component)Activator.CreateInstance(typeof(T), true));
            if (c is MonoBehaviour b && activeInHierarchy)
            {
                b.activate(true);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.Find(c => c is T);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public T GetComponent<T>() => go.GetComponent<T>();

        /// <summary>
        /// Inactive objects are included here, whereas Unity's parameterless
        /// GetComponentsInChildren skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            collect(transform, found);
            return found.ToArray();
        }

        static void collect<T>(Transform t, List<T> found)
        {
            foreach (var c in t.gameObject.components)
            {
                if (c is T match)
                {
                    found.Add(match);
                }
            }
            foreach (var child in t.children)
            {
                collect(child, found);
            }
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Setting parent here keeps the local position and rotation; Unity's parent setter keeps
        /// the world position instead.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Matches only a direct child's name; Unity's Transform.Find also takes a slash-separated
        /// path.
        /// </summary>
        public Transform Find(string name) => children.Find(c => c.gameObject.name == name);

        Quaternion rotation => parent is null ? localRotation : parent.rotation * localRotation;
        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));
            Quaternion parentRotation = parent is null ? Quaternion.identity : parent.rotation;
            localRotation = relativeTo == Space.Self ? localRotation * turn
                : Quaternion.Inverse(parentRotation) * turn * parentRotation * localRotation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        // Runs the routine to its first yield at once; the engine's frames carry it on.
        public void StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            if (c.step())
            {
                coroutines.Add(c);
            }
        }

        public void StopAllCoroutines() => coroutines.Clear();

        // Awake (once) and OnEnable, or OnDisable with its coroutines stopped.
        internal void activate(bool on)
        {
            if (on && !awoken)
            {
                awoken = true;
                call("Awake");
            }
            if (!on)
            {
                StopAllCoroutines();
            }
            call(on ? "OnEnable" : "OnDisable");
        }

        internal object call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                return m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }
    }

    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float wakeTime;
        internal readonly int startFrame = Host.frame;

        internal Coroutine(IEnumerator routine) => stack.Push(routine);

        /// <summary>Carries the routine on when what it waits for is over; false once it has ended.</summary>
        internal bool step()
        {
            if (waitingFor is WaitForSeconds && Time.time < wakeTime || waitingFor is AsyncOperation op && !op.isDone)
            {
                return true;
            }
            try
            {
                while (stack.Count > 0)
                {
                    if (!stack.Peek().MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    waitingFor = stack.Peek().Current;
                    if (waitingFor is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (waitingFor is WaitForSeconds wait)
                    {
                        wakeTime = Time.time + wait.seconds;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            return false;
        }
    }
}
