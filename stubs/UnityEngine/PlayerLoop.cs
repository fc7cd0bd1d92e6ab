// Stand-in for the Unity engine: the player loop (life cycle of behaviours, frames, destruction), the lenient
// scene layout, Instantiate's copying, and the scenes. A host (the console player or a test) drives it with
// PlayerLoop.LoadFirstScene and PlayerLoop.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        internal static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        /// <summary>The objects of the loaded scenes, for a host to look at (the player's show and name lookups).</summary>
        public static IList<GameObject> AllObjects { get { return Objects.Where(o => !o.isAsset).ToList(); } }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ScheduleDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Call(Component c, string message)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, Any | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    object result = method.Invoke(c, null);
                    if (result is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                }
                catch (TargetInvocationException e) { Report(c, message, e.InnerException); }
                return;
            }
        }

        /// <summary>What Unity does with an exception in a script: log it and go on.</summary>
        static void Report(Component c, string message, Exception e)
        {
            Debug.LogException(new Exception(c.GetType().Name + "." + message + ": " + e.Message, e));
        }

        /// <summary>Awake (once) and OnEnable of a behaviour that became active.</summary>
        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour)) return;
            if (awoken.Add(c)) Call(c, "Awake");
            if (c.gameObject.activeInHierarchy && ((Behaviour)c).enabled && !c.destroyed) Call(c, "OnEnable");
        }

        internal static void Activated(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) Activated(child.gameObject);
            }
        }

        public static event Action<string> Logged;

        internal static void Log(string text)
        {
            if (Logged != null) Logged(text); else Console.WriteLine(text);
        }

        /// <summary>Loads the first scene (clearing everything) as the player does at its start.</summary>
        public static void LoadFirstScene(string sceneName)
        {
            foreach (GameObject go in Objects.ToList()) Kill(go);
            objects.Clear();
            SceneManager.Reset();
            SceneManager.LoadScene(sceneName);
            SceneManager.ApplyPending();
            lastFrame = clock.Elapsed.TotalSeconds;
        }

        /// <summary>One frame: Start, FixedUpdate, Update, coroutines and invokes, LateUpdate, then destruction and scene loads.</summary>
        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrame);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            List<Behaviour> live = Live();
            foreach (Behaviour b in live)
            {
                if (Runs(b) && started.Add(b)) Call(b, "Start");
            }
            live = live.Where(b => started.Contains(b)).ToList();
            // FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on a
            // fixed timestep, which may call it zero or several times in a frame.
            foreach (Behaviour b in live) if (Runs(b)) Call(b, "FixedUpdate");
            foreach (Behaviour b in live) if (Runs(b)) Call(b, "Update");
            foreach (MonoBehaviour m in live.OfType<MonoBehaviour>())
            {
                if (!m.gameObject.activeInHierarchy || m.destroyed) continue;
                foreach (Coroutine co in m.coroutines.ToList())
                {
                    try { co.Step(); }
                    catch (Exception e) { co.done = true; Report(m, "coroutine", e); }
                }
                m.coroutines.RemoveAll(co => co.done);
                if (!Runs(m)) continue;
                foreach (Coroutine inv in m.invokes.ToList())
                {
                    if (Time.time < inv.resumeAt || m.destroyed) continue;
                    if (inv.repeatRate < 0) m.invokes.Remove(inv); else inv.resumeAt += Math.Max(inv.repeatRate, 0.0001f);
                    m.SendMessage(inv.methodName);
                }
            }
            foreach (Behaviour b in live) if (Runs(b)) Call(b, "LateUpdate");

            EndOfFrame();
            Input.EndFrame();
        }

        static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && awoken.Contains(b); }

        static List<Behaviour> Live()
        {
            List<Behaviour> live = new List<Behaviour>();
            foreach (GameObject go in Objects) if (go.activeInHierarchy) live.AddRange(go.components.OfType<Behaviour>());
            return live;
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> due in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(due);
                if (due.Key is GameObject) Kill((GameObject)due.Key);
                else if (due.Key is Component) KillComponent((Component)due.Key);
                else due.Key.destroyed = true;
            }
            SceneManager.ApplyPending();
        }

        internal static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform) Kill(child.gameObject);
            foreach (Component c in go.components.ToArray()) KillComponent(c);
            go.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.Children.Remove(go.transform);
            objects.Remove(go);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            // Unity calls OnDisable before OnDestroy on an enabled behaviour. This stub calls only
            // OnDestroy, and only for a behaviour that was awoken.
            if (c is Behaviour && awoken.Contains(c)) Call(c, "OnDestroy");
            c.destroyed = true;
            awoken.Remove(c);
            started.Remove(c);
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        /// <summary>Unloads every object of a scene.</summary>
        internal static void UnloadScene(string sceneName)
        {
            foreach (GameObject go in Objects.Where(g => g.scene == sceneName && g.transform.parent == null).ToList()) Kill(go);
        }
    }

    /// <summary>The scenes are not written: adding a component lays out what it asks for, as a scene would hold it.</summary>
    static class SceneLayout
    {
        [ThreadStatic] static int depth;

        internal static void Fill(Component component)
        {
            // Unity never assigns fields on AddComponent. Here only component types from outside
            // this stub assembly are filled. Each component made for a field is itself added and
            // filled, so the nesting stops once more than six Fill calls are already open.
            if (component.GetType().Assembly == typeof(SceneLayout).Assembly || depth > 6) return;
            depth++;
            try
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!typeof(Object).IsAssignableFrom(field.FieldType) || field.GetValue(component) as Object != null) continue;
                    Object made = Make(field.FieldType, field.Name, component.transform);
                    if (made != null) field.SetValue(component, made);
                }
            }
            finally { depth--; }
        }

        static Object Make(Type type, string name, Transform parent)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
            if (type.IsAbstract) return null;
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            if (type == typeof(GameObject)) return child;
            return child.GetComponent(type);
        }
    }

    /// <summary>Instantiate: copies an object with its children and components; references into the copy point to the copies.</summary>
    static class Cloner
    {
        internal static Transform TransformOf(Object o)
        {
            return o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
        }

        internal static Object Clone(Object original, Transform parent, bool keepWorld)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, parent, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Value is Component && !(pair.Value is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            if (copy.activeInHierarchy) PlayerLoop.Activated(copy);
            return map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            copy.SetActiveQuietly(false);
            foreach (Transform child in source.transform) Copy(child.gameObject, copy.transform, map);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.Attach(copy);
                copy.components.Add(made);
                map[c] = made;
            }
            copy.SetActiveQuietly(source.activeSelf);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && t.Assembly == typeof(Cloner).Assembly && !f.FieldType.IsValueType) continue;
                    if (!f.IsPublic && t.Assembly != typeof(Cloner).Assembly && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // Unity copies the serialized listeners of UnityEvent fields on Instantiate;
                    // this stub leaves them at the new instance's own value. It also copies every
                    // public field, serializable or not, as a plain reference, so a list ends up
                    // shared between original and copy. Unity copies only serialized fields and
                    // gives the copy its own list.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    object value = f.GetValue(from);
                    Object o = value as Object;
                    Object mapped;
                    if (o != null && map.TryGetValue(o, out mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }
    }
}
