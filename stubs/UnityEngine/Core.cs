// Stand-in for the Unity engine's object model: Object (Instantiate, Destroy, the destroyed-equals-null
// comparison), GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour (coroutines,
// Invoke) and ScriptableObject. Only the members the scripts in src/ call; Engine.cs runs them.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Clones the object's whole GameObject; references inside the copy point into the copy, and the
        /// copy's components wake at once when it stands in an active hierarchy.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.Clone(parent, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && pair.Key is not Transform)
                    CopyFields(from, (Component)pair.Value, map);
            copy.Wake();
            return (T)map[original];
        }

        /// <summary>
        /// Copies the serialized fields (public or [SerializeField]); lists are left to the copy's own
        /// initializer, as they hold run-time state in these scripts.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Generic fields such as List<T> are skipped, so a clone starts with its own
                    // initial list, unlike Unity, which copies serializable lists into the clone.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.FieldType.IsGenericType) continue;
                    object value = f.GetValue(from);
                    f.SetValue(to, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                }
        }

        /// <summary>Destroys a GameObject (with its children) at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component passed here is ignored, unlike Unity, which removes that component from
            // its GameObject.
            if (obj is GameObject go) Engine.doomed.Add(go);
        }
    }

    public sealed class GameObject : Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform in this stub, whereas Unity's constructor
            // gives a plain Transform.
            transform = Attach(new RectTransform());
        }

        public int GetInstanceID() => id;

        public void SetActive(bool value)
        {
            // Only Awake runs on activation; OnEnable and OnDisable are never called here, unlike
            // Unity.
            activeSelf = value;
            Wake();
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour m) Engine.behaviours.Add(m);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Attach(new T());
            if (activeInHierarchy) (component as MonoBehaviour)?.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Components of active objects only, this object first, then its children in order.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            if (!activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform) child.gameObject.Collect(found);
        }

        /// <summary>Awake for every component that now stands on an active object for the first time.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var m in components.OfType<MonoBehaviour>().ToList()) m.Wake();
            foreach (Transform child in transform) child.gameObject.Wake();
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            var from = (RectTransform)transform;
            var to = (RectTransform)copy.transform;
            // Rotation is not copied, so a clone has identity rotation, unlike Unity, which copies
            // the original's rotation.
            to.local = from.local;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.SetParent(parent);
            map[this] = copy;
            map[transform] = to;
            foreach (var c in components.Where(c => c is not Transform))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in transform) child.gameObject.Clone(to, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>Position is the parent's position plus the local offset; screen and world points are the same.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new();
        internal Vector3 local;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform newParent)
        {
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
        }

        public Vector3 position
        {
            // Parent rotation and scale are ignored here, unlike Unity, which applies them to the
            // child's position.
            get => (_parent?.position ?? Vector3.zero) + local;
            set => local = value - (_parent?.position ?? Vector3.zero);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a descendant by a path of names such as "Text/Name", inactive ones too.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
                if ((found = found.children.FirstOrDefault(c => c.name == part)) is null) return null;
            return found;
        }

        public void SetAsLastSibling()
        {
            // A root transform has no parent and throws here, unlike Unity, which reorders it
            // among the scene's root objects.
            _parent.children.Remove(this);
            _parent.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Anchors and pivot play no part here, unlike Unity, where anchoredPosition is measured
        /// from the anchors.
        /// </summary>
        public Vector2 anchoredPosition { get => local; set => local = value; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            Engine.Call(this, "Awake");
        }

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (!coroutine.Step()) Engine.routines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs on the new instance, unlike Unity's CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Task task;
        public bool isDone => task.IsCompleted;
    }

    /// <summary>A routine and the routines it yields, run as a stack; it waits on a frame, a time, a request or another coroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        object wait;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Done => stack.Count == 0;

        /// <summary>Resumes when its wait is over; returns true once the routine has ended.</summary>
        internal bool Step()
        {
            if (wait is AsyncOperation { isDone: false } || wait is Coroutine { Done: false } || Time.time < until) return false;
            wait = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    stack.Clear();
                    break;
                }
                switch (top.Current)
                {
                    case IEnumerator inner: stack.Push(inner); continue;
                    case WaitForSeconds w: until = Time.time + w.seconds; return false;
                    default: wait = top.Current; return false;
                }
            }
            return true;
        }
    }
}
