// Stand-in for the Unity engine (not Unity itself): game objects, components, transforms and the
// player loop that runs the game's scripts, plus Engine, the host's side: load a scene, step frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Clones the object with its children and components into the scene and wakes it.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored here, whereas Unity applies it to the clone.
            GameObject clone = original.Clone();
            clone.transform.position = position;
            Engine.Add(clone);
            return clone;
        }

        /// <summary>Removes the object from the scene at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be passed here; a component makes the cast throw, while
            // Unity's Destroy removes just that component.
            Engine.destroyQueue.Add((GameObject)obj);
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool loaded;
        bool active = true;

        /// <summary>Made with typeof(RectTransform), the object uses it as its transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform)) Attach(t);
            }
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is called here, unlike Unity; activating only runs Awake on
            // scripts that have not woken yet.
            active = value;
            if (value && loaded) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)Attach(typeof(T));

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return null;
        }

        Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = tag;
            copy.layer = layer;
            copy.active = active;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            for (int i = 1; i < components.Count; i++)
            {
                copy.components.Add(components[i].CloneTo(copy));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>Called when the object first wakes in the scene.</summary>
        internal virtual void Wake() { }

        internal virtual Component CloneTo(GameObject owner)
        {
            // A shallow copy: fields that reference objects inside the original keep pointing at
            // the original, whereas Unity's Instantiate remaps such references to the cloned
            // hierarchy.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>No rotation: world position = parent world + parent scale × local position.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;

        /// <summary>Links the transform under a new parent; its local position stays as it is.</summary>
        public void SetParent(Transform newParent)
        {
            // The local position is kept here, whereas Unity's SetParent(parent) keeps the world
            // position and recomputes the local one.
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parent.lossyScale;
                Vector3 d = value - parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Here this is just the local position, whereas Unity measures anchoredPosition from
            // the anchors to the pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>Calls the method of that name (private ones too) after time seconds.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time));

        internal override void Wake()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls the parameterless method of that name, if the script has one; looked up once per type.</summary>
        internal void Call(string method)
        {
            if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
            {
                m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(GetType(), method)] = m;
            }
            if (m != null) ((Action)Delegate.CreateDelegate(typeof(Action), this, m))();
        }

        internal override Component CloneTo(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneTo(owner);
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// The host's side of the stand-in: the loaded scene and the frames it steps. Each frame: Start for
    /// new behaviours, Update, coroutines, Invoke calls, LateUpdate, then the frame's Destroy calls.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Routine> routines = new List<Routine>();

        internal class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly float time;
            public Invocation(MonoBehaviour owner, string method, float time) { this.owner = owner; this.method = method; this.time = time; }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double until;
        }

        /// <summary>Replaces the loaded scene with these root objects and wakes the active ones.</summary>
        public static void LoadScene(params GameObject[] roots)
        {
            objects.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            routines.Clear();
            foreach (GameObject root in roots) Register(root);
            foreach (GameObject root in roots) Wake(root);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Call("Start");
                }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (b.isActiveAndEnabled) b.Call("Update");
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner.gameObject.loaded || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (r.frame < Time.frameCount && Time.exactTime + 1e-6 >= r.until && !Step(r))
                {
                    routines.Remove(r);
                }
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.time + 1e-6f) continue;
                invokes.Remove(i);
                if (i.owner.gameObject.loaded) i.owner.Call(i.method);
            }
            foreach (MonoBehaviour b in Live())
            {
                if (b.isActiveAndEnabled) b.Call("LateUpdate");
            }
            foreach (GameObject go in destroyQueue) Unregister(go);
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>The loaded objects that are active, each with its children.</summary>
        public static List<GameObject> ActiveObjects() => objects.FindAll(go => go.activeInHierarchy);

        internal static void Add(GameObject root)
        {
            Register(root);
            Wake(root);
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) c.Wake();
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.frame = Time.frameCount;
            r.until = r.body.Current is WaitForSeconds w ? Time.exactTime + w.seconds : 0;
            return true;
        }

        static void Register(GameObject go)
        {
            go.loaded = true;
            objects.Add(go);
            foreach (Transform child in go.transform.children) Register(child.gameObject);
        }

        static void Unregister(GameObject go)
        {
            go.loaded = false;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Unregister(child.gameObject);
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b) list.Add(b);
                }
            }
            return list;
        }
    }
}
