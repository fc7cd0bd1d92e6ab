// Stand-in for the Unity engine: the object model (Object, GameObject, Component, MonoBehaviour, Transform).
// Plain C#: no renderer, no native engine. Scene content is laid out on demand (see GameObject.AddComponent).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Cloner.Clone(original, null, false);
            Transform t = Cloner.TransformOf(copy);
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Cloner.Clone(original, parent, false);
            Transform t = Cloner.TransformOf(copy);
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            return PlayerLoop.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in PlayerLoop.Objects.Where(g => g.activeInHierarchy))
            {
                if (typeof(GameObject) == typeof(T)) found.Add(go as T);
                else found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string scene;
        internal bool isAsset;
        bool active = true;
        Transform ownTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            scene = SceneManager.activeSceneName;
            // Every object gets a RectTransform here, even outside any canvas, where Unity gives a
            // plain Transform. Code that casts transform to RectTransform therefore succeeds on
            // any object in this stub.
            ownTransform = new RectTransform();
            ownTransform.Attach(this);
            components.Add(ownTransform);
            PlayerLoop.Register(this);
        }

        internal GameObject(string name, bool asset) : this(name) { isAsset = asset; }

        public Transform transform { get { return ownTransform; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void SetActiveQuietly(bool value) { active = value; }

        /// <summary>
        /// Turning an object off calls no OnDisable on its behaviours, unlike Unity. Only turning
        /// it on reaches PlayerLoop.Activated, and only when the object thereby becomes active in
        /// the hierarchy; Activated then runs Awake and OnEnable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) PlayerLoop.Activated(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            Component component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            // Unity leaves unassigned fields null. Here SceneLayout.Fill gives each null public
            // field of an Object type a new child object laid out for it.
            SceneLayout.Fill(component);
            if (activeInHierarchy) PlayerLoop.Awaken(component);
            return component;
        }

        /// <summary>The component of that type; one is added when the object has none (the scene would hold it).</summary>
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        /// <summary>
        /// A missing concrete component is added here, where Unity returns null; only abstract
        /// types and interfaces still give null.
        /// </summary>
        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
            if (found != null || type.IsAbstract || type.IsInterface) return found;
            return AddComponent(type);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        /// <summary>The T of the object or of an active child; where there is none, a child named after the type is
        /// laid out with one (as GetComponent adds one).</summary>
        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>();
            if (found != null || typeof(T).IsAbstract || typeof(T).IsInterface) return found;
            GameObject made = new GameObject(typeof(T).Name);
            made.transform.SetParent(transform, false);
            return (T)(object)made.AddComponent(typeof(T));
        }

        T FindInChildren<T>()
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                T found = child.gameObject.FindInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>The active object of that name; where there is none, one is made in the active scene.
        /// Else an active object whose name differs only in case: the stand-in names what it lays out after the fields
        /// ("sliderBase"), where a scene's own object may be named "SliderBase".</summary>
        public static GameObject Find(string name)
        {
            // Unity's Find ignores inactive objects and returns null when nothing matches. Here
            // the second lookup also accepts an inactive object of the exact name that is not an
            // asset, and a miss creates a new object.
            GameObject found = PlayerLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy)
                ?? PlayerLoop.Objects.FirstOrDefault(g => g.name == name && !g.isAsset)
                ?? PlayerLoop.Objects.FirstOrDefault(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase) && g.activeInHierarchy);
            return found ?? new GameObject(name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return PlayerLoop.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        /// <summary>Calls the method of that name on every behaviour of the object, as Unity does.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool sent = false;
            foreach (Component c in components.ToArray())
            {
                MethodInfo method = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                if (method == null) continue;
                ParameterInfo[] parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? new object[0]
                    : new object[] { value == null || parameters[0].ParameterType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, parameters[0].ParameterType) };
                try { method.Invoke(c, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                sent = true;
            }
            // Unity reports a message without a receiver as a logged error; this stub throws
            // instead.
            if (!sent) throw new MissingMethodException("SendMessage " + methodName + " has no receiver on " + name);
        }
    }

    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName, null); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                // Disabling calls no OnDisable, unlike Unity. Enabling a behaviour whose object is
                // active in the hierarchy goes through PlayerLoop.Awaken, which runs Awake once
                // and then OnEnable.
                if (isEnabled == value) return;
                isEnabled = value;
                if (value && gameObject.activeInHierarchy) PlayerLoop.Awaken(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Coroutine> invokes = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopCoroutine(Coroutine routine) { coroutines.Remove(routine); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add(new Coroutine(methodName, Time.time + time, repeatRate)); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine, or a pending Invoke/InvokeRepeating.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal float resumeAt;
        internal readonly float repeatRate;
        internal bool done;

        internal Coroutine(IEnumerator routine) { routines.Push(routine); }

        internal Coroutine(string methodName, float at, float repeatRate)
        {
            this.methodName = methodName;
            resumeAt = at;
            this.repeatRate = repeatRate;
        }

        internal void Step()
        {
            if (Time.time < resumeAt) return;
            while (routines.Count > 0)
            {
                IEnumerator top = routines.Peek();
                if (!top.MoveNext()) { routines.Pop(); continue; }
                object current = top.Current;
                if (current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                else if (current is IEnumerator) { routines.Push((IEnumerator)current); continue; }
                return;
            }
            done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            // World position here is the parent's world position plus localPosition, with none of
            // the parent rotation or scale that Unity applies; rotation and lossyScale below
            // likewise return the local values. E.g. a parent at (1,0,0) scaled by 2 with a child
            // at local (1,0,0) gives (2,0,0) here and (3,0,0) in Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        public Vector3 lossyScale { get { return localScale; } }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.scene = newParent.gameObject.scene;
            }
            if (worldPositionStays) position = world;
        }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The child of that name (a path "a/b" goes down); where there is none, it is made.</summary>
        public Transform Find(string n)
        {
            Transform at = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = at.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (next == null)
                {
                    GameObject made = new GameObject(part);
                    made.transform.SetParent(at, false);
                    next = made.transform;
                }
                at = next;
            }
            return at;
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public void Translate(Vector3 translation) { position += translation; }

        internal List<Transform> Children { get { return children; } }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
